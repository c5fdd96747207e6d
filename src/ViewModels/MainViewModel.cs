/*
 * Drives the main window's three pages (manual transfer, scheduled transfer and transfer settings)
 * through three visibility flags, and guards leaving the settings page. InitializeAsync creates
 * the logs folder, loads the app config and initializes the settings page. It picks the start page
 * from whether the settings are valid, then initializes the other two pages. Each navigation
 * command sets one flag true and the other two false. Leaving the settings page first goes through
 * CanNavigateAwayFromSettingsPage, which may show dialogs, save or discard settings, or refuse.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Gui.Helpers;
using Pridevo.HttpTransfer.Gui.Services;
using Pridevo.HttpTransfer.Shared;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Pridevo.HttpTransfer.Gui.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private readonly IAppConfig _appConfig;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Takes the three page view models so it can switch between them and query the settings
        /// page; the two commands that can leave the settings page are async because they may await
        /// a dialog.
        /// </summary>
        public MainViewModel(IAppConfig appConfig, IDialogService dialogService,
            ManualTransferViewModel manualTransferViewModel, ScheduledTransferViewModel scheduledTransferViewModel,
            TransferSettingsViewModel transferSettingsViewModel)
        {
            _appConfig = appConfig;
            _dialogService = dialogService;
            ManualTransferViewModel = manualTransferViewModel;
            ScheduledTransferViewModel = scheduledTransferViewModel;
            TransferSettingsViewModel = transferSettingsViewModel;

            ShowTransferSettingsCommand = new RelayCommand(OnShowTransferSettings);
            ShowManualTransferCommand = new AsyncRelayCommand(OnShowManualTransferAsync);
            ShowScheduledTransferCommand = new AsyncRelayCommand(OnShowScheduledTransferAsync);
        }

        public MainViewModel()
        {
            //parameterless constructor is only for designer
            DesignerHelper.ThrowIfNotInDesignMode();

            ManualTransferViewModel = new ManualTransferViewModel();
            ScheduledTransferViewModel = new ScheduledTransferViewModel();
            TransferSettingsViewModel = new TransferSettingsViewModel();

            // Makes the designer preview show the settings page.
            IsTransferSettingsVisible = true;
        }

        public ManualTransferViewModel ManualTransferViewModel { get; }
        public ScheduledTransferViewModel ScheduledTransferViewModel { get; }
        public TransferSettingsViewModel TransferSettingsViewModel { get; }

        #region Properties

        private bool _isManualTransferVisible;

        public bool IsManualTransferVisible
        {
            get => _isManualTransferVisible;
            set => SetProperty(ref _isManualTransferVisible, value);
        }

        private bool _isScheduledTransferVisible;

        public bool IsScheduledTransferVisible
        {
            get => _isScheduledTransferVisible;
            set
            {
                SetProperty(ref _isScheduledTransferVisible, value);
                // The scheduled page's UI timer follows this page's visibility; it receives the
                // flag on every set, even when SetProperty found no change.
                ScheduledTransferViewModel.ToggleUiTimer(_isScheduledTransferVisible);
            }
        }

        private bool _isTransferSettingsVisible;

        public bool IsTransferSettingsVisible
        {
            get => _isTransferSettingsVisible;
            set => SetProperty(ref _isTransferSettingsVisible, value);
        }

        #endregion

        /// <summary>
        /// Raises notifications for all three flags even when none changed, because SetProperty
        /// stays silent on unchanged values; bound views then re-read the stored state, which
        /// matters when a navigation was refused.
        /// </summary>
        private void NotifySelectedPageChanges()
        {
            OnPropertyChanged(nameof(IsManualTransferVisible));
            OnPropertyChanged(nameof(IsScheduledTransferVisible));
            OnPropertyChanged(nameof(IsTransferSettingsVisible));
        }

        /// <summary>
        /// Order matters: the config must be loaded before the settings page can judge validity,
        /// and the two transfer pages read the loaded config in their own Initialize.
        /// </summary>
        public async Task InitializeAsync()
        {
            EnsureLogFolderExists();

            await _appConfig.InitializeAsync();

            TransferSettingsViewModel.Initialize();

            // Invalid configs at startup open the settings page so they can be fixed; otherwise
            // the manual page is shown, and the other flags keep their default false.
            if (TransferSettingsViewModel.HasInvalidConfigs)
            {
                IsTransferSettingsVisible = true;
            }
            else
            {
                IsManualTransferVisible = true;
            }

            ManualTransferViewModel.Initialize();
            ScheduledTransferViewModel.Initialize();
        }

        private static void EnsureLogFolderExists()
        {
            // CreateDirectory does nothing when the folder already exists, so this can run on
            // every start.
            Directory.CreateDirectory(AppConstants.LogsFolderPath);
        }

        #region Commands

        #region Show manual transfer command

        public AsyncRelayCommand ShowManualTransferCommand { get; }

        private async Task OnShowManualTransferAsync()
        {
            // Only leaving the settings page needs the check; switching between the two transfer
            // pages does not.
            if (IsTransferSettingsVisible)
            {
                if (!await CanNavigateAwayFromSettingsPage())
                {
                    // Navigation was refused and no flag changed, so the views are told to resync
                    // to the current page.
                    NotifySelectedPageChanges();
                    return;
                }
            }

            IsManualTransferVisible = true;
            // Through its setter this also passes false to the scheduled page's timer toggle.
            IsScheduledTransferVisible = false;
            IsTransferSettingsVisible = false;

            NotifySelectedPageChanges();
        }

        #endregion

        #region Show scheduled transfer command

        public AsyncRelayCommand ShowScheduledTransferCommand { get; }

        private async Task OnShowScheduledTransferAsync()
        {
            if (IsTransferSettingsVisible)
            {
                if (!await CanNavigateAwayFromSettingsPage())
                {
                    NotifySelectedPageChanges();
                    return;
                }
            }

            IsManualTransferVisible = false;
            IsScheduledTransferVisible = true;
            IsTransferSettingsVisible = false;

            NotifySelectedPageChanges();
        }

        #endregion

        #region Show transfer settings command

        public RelayCommand ShowTransferSettingsCommand { get; }

        /// <summary>
        /// Entering the settings page needs no guard, so this command is synchronous.
        /// </summary>
        private void OnShowTransferSettings()
        {
            IsManualTransferVisible = false;
            IsScheduledTransferVisible = false;
            IsTransferSettingsVisible = true;

            NotifySelectedPageChanges();
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns true when leaving is allowed: invalid configs always block with a message,
        /// unsaved valid changes ask the user, and an unchanged valid state passes straight
        /// through.
        /// </summary>
        public async Task<bool> CanNavigateAwayFromSettingsPage()
        {
            if (TransferSettingsViewModel.HasInvalidConfigs)
            {
                // Keeps the settings page selected while the message is shown.
                IsTransferSettingsVisible = true;
                await _dialogService.ShowMessageAsync("Invalid config",
                    "Transfer configuration is invalid. Please fix & save or discard your settings before navigating away.");
                return false;
            }

            if (TransferSettingsViewModel.IsDirty())
            {
                var result = await _dialogService.ShowConfirmAsync("Unsaved config",
                    "You have unsaved configuration changes! What do you want to do?","Save changes", "Cancel", "Discard changes");

                // Affirmative saves and leaves; FirstAuxiliary discards and leaves only if the
                // restored configs are valid; any other result, such as cancelling the dialog,
                // stays on the page.
                switch (result)
                {
                    case MessageDialogResult.Affirmative:
                        await TransferSettingsViewModel.OnSaveChanges();
                        return true;
                    case MessageDialogResult.FirstAuxiliary:
                        TransferSettingsViewModel.DiscardChanges();
                        return TransferSettingsViewModel.AllConfigsValid;
                    default:
                        return false;
                }
            }

            return true;
        }
    }
}
