/*
 * Edits the transfer configurations held in the app config and saves or discards them as one
 * batch. Initialize loads each configuration into a view model whose property changes re-raise the
 * save and discard state. Add, rename and delete change only the in-memory list until the user
 * saves. Dirty state comes from mapping every view model back to entities and comparing them with
 * the app config. Saving writes the entities, removes scheduler tasks and links for deleted
 * configurations, and sends TransferConfigChanged so that other view models rebuild.
 */
using Pridevo.HttpTransfer.Gui.Messages;
using Pridevo.HttpTransfer.Gui.Models;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Gui.Services;
using Pridevo.HttpTransfer.Gui.ViewModels.TransferSettings;
using Pridevo.HttpTransfer.Shared;
using Pridevo.HttpTransfer.Shared.Entities;
using Microsoft.Win32.TaskScheduler;
using Serilog;
using Task = System.Threading.Tasks.Task;

namespace Pridevo.HttpTransfer.Gui.ViewModels
{
    public class TransferSettingsViewModel : BaseViewModel
    {
        private readonly IAppConfig _appConfig;
        private readonly IDialogService _dialogService;
        private readonly IMessenger _messenger;

        public TransferSettingsViewModel(IAppConfig appConfig, IDialogService dialogService, IMessenger messenger)
        {
            DisplayName = "Transfer Configuration";
            _appConfig = appConfig;
            _dialogService = dialogService;
            _messenger = messenger;
            Configurations = new ObservableCollection<HttpTransferConfigViewModel>();
            Configurations.CollectionChanged += (_, _) =>
            {
                NotifyChanges();
            };
            _deletedConfigs = new HashSet<Guid>();
            
            SaveChangesCommand = new AsyncRelayCommand(OnSaveChanges);
            // IsRunning flips when a save starts and again when it ends, and CanSaveSettings reads
            // it, so the save state is re-raised at both points.
            SaveChangesCommand.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == "IsRunning")
                {
                    NotifyChanges();
                }
            };
            DiscardChangesCommand = new AsyncRelayCommand(OnDiscardChangesAsync);
            AddConfigCommand = new AsyncRelayCommand(OnAddConfigAsync);
            RenameConfigCommand = new AsyncRelayCommand(OnRenameConfigAsync);
            DeleteConfigCommand = new AsyncRelayCommand(OnDeleteConfigAsync);
        }

        /// <summary>
        /// Used only by the designer. Config, dialog service, messenger and the deleted-id set stay
        /// unset, so the commands and Initialize cannot run.
        /// </summary>
        public TransferSettingsViewModel()
        {
            DesignerHelper.ThrowIfNotInDesignMode();
            DisplayName = "Transfer Configuration";
            Configurations = new ObservableCollection<HttpTransferConfigViewModel>
            {
                new(Guid.Empty, "Test 1"),
                new(Guid.Empty, "Test 2")
            };

            SelectedConfiguration = Configurations.Last();
        }

        public ObservableCollection<HttpTransferConfigViewModel> Configurations { get; }

        private HttpTransferConfigViewModel? _selectedConfiguration;

        public HttpTransferConfigViewModel? SelectedConfiguration
        {
            get => _selectedConfiguration;
            // Both flags are raised on every set, even when SetProperty finds the value unchanged.
            set
            {
                SetProperty(ref _selectedConfiguration, value);
                OnPropertyChanged(nameof(AnySelectedConfiguration));
                OnPropertyChanged(nameof(NoSelectedConfiguration));
            }
        }

        public bool AnySelectedConfiguration => _selectedConfiguration != null;

        public bool NoSelectedConfiguration => !AnySelectedConfiguration;

        public AsyncRelayCommand SaveChangesCommand { get; }

        public AsyncRelayCommand DiscardChangesCommand { get; }

        public AsyncRelayCommand AddConfigCommand { get; }

        public AsyncRelayCommand RenameConfigCommand { get; }

        public AsyncRelayCommand DeleteConfigCommand { get; }
        
        /// <summary>
        /// An empty list counts as invalid, so CanSaveSettings is false until at least one
        /// configuration exists.
        /// </summary>
        public bool AllConfigsValid => Configurations.Count > 0 &&
                                       Configurations.All(c => c.TransferSettingsValid);

        public bool HasInvalidConfigs => !AllConfigsValid;

        /// <summary>
        /// IsDirty maps and compares the whole list on every read, and NotifyChanges raises this
        /// property after any change to any configuration.
        /// </summary>
        public bool CanSaveSettings => !SaveChangesCommand.IsRunning && AllConfigsValid && IsDirty();

        public bool CanDiscardSettings => IsDirty();

        /// <summary>
        /// Entries with a blank name or no Id are skipped without a warning. Clearing the
        /// deleted-id set drops any pending task deletions. Each change handler is hooked before
        /// vm.Initialize(c), so changes made during loading also re-raise the save and discard
        /// state. The first configuration ends up selected, or none if the list is empty.
        /// </summary>
        public void Initialize()
        {
            Configurations.Clear();
            _deletedConfigs.Clear();

            foreach (var c in _appConfig.TransferConfigs)
            {
                if (string.IsNullOrWhiteSpace(c.Name))
                    continue;

                if (!c.Id.HasValue)
                    continue;

                var vm = new HttpTransferConfigViewModel(c.Id.Value, c.Name)
                {
                    AttachDestinationContentToForm = c.AttachDestinationContentToForm
                };
                vm.PropertyChanged += (_, _) =>
                {
                    NotifyChanges();
                };

                vm.Initialize(c);
                Configurations.Add(vm);
            }

            SelectedConfiguration = Configurations.FirstOrDefault();
            NotifyChanges();
        }

        /// <summary>
        /// Entities are written first. Then, for each deleted id, the scheduler task named with the
        /// prefix plus that id is removed without throwing if it is missing, its links are dropped,
        /// and the config is saved again. For example, two deleted linked configurations give three
        /// saves in total. The message sent last makes the scheduled-transfer list rebuild.
        /// </summary>
        public async Task OnSaveChanges()
        {
            var mappedEntities = Configurations.Select(c => c.MapToEntity()).ToList();
            _appConfig.TransferConfigs = mappedEntities;

            await _appConfig.SaveAsync();

            foreach (var deletedConfig in _deletedConfigs)
            {
                TaskService.Instance.RootFolder.DeleteTask($"{AppConstants.TaskNamePrefix}{deletedConfig}", false);
                _appConfig.ScheduledTasks.RemoveAll(st => st.TransferConfigId == deletedConfig);
                await _appConfig.SaveAsync();
            }

            _deletedConfigs.Clear();

            _messenger.Send(new TransferConfigChanged());
        }

        /// <summary>
        /// Only an Affirmative answer reloads; any other dialog result keeps the current edits.
        /// </summary>
        public async Task OnDiscardChangesAsync()
        {
            if (await _dialogService.ShowConfirmAsync("Discard changes?",
                    "Configurations will be restored to last saved settings in JSON file. Are you sure?",
                    "Discard", "Cancel") == MessageDialogResult.Affirmative)
            {
                DiscardChanges();
            }
        }

        /// <summary>
        /// Reloads from the app config, which throws away unsaved renames, additions and deletions
        /// and selects the first configuration again.
        /// </summary>
        public void DiscardChanges()
        {
            Initialize();
        }

        /// <summary>
        /// The validator checks against the in-memory names, so unsaved additions count toward
        /// uniqueness. Success is taken to mean Input is present. The new configuration is hooked
        /// for change notifications and selected at once.
        /// </summary>
        private async Task OnAddConfigAsync()
        {
            InputDialogResult result =
                await _dialogService.ShowInputAsync("New configuration",
                    "Please give a unique name to this configuration:", ConfigNameValidator);

            if (result.Success)
            {
                HttpTransferConfigViewModel newConfig = new(Guid.NewGuid(), result.Input!)
                {
                    AttachDestinationContentToForm = false
                };
                newConfig.PropertyChanged += (_, _) =>
                {
                    NotifyChanges();
                };

                Configurations.Add(newConfig);
                SelectedConfiguration = newConfig;
            }
        }

        /// <summary>
        /// A 30-character name passes and a 31-character name fails. Uniqueness is checked with an
        /// ordinal, case-insensitive comparison, so "Daily" clashes with an existing "DAILY".
        /// </summary>
        private InputValidationResult ConfigNameValidator(string input)
        {
            if (input.Length > 30)
            {
                return InputValidationResult.Failure("Name cannot be longer than 30 characters");
            }

            if (!Configurations.Select(c => c.Name).Any(cf => cf.Equals(input, StringComparison.OrdinalIgnoreCase)))
            {
                return InputValidationResult.Success;
            }

            return InputValidationResult.Failure("Configuration name must be unique");
        }


        /// <summary>
        /// Assumes a configuration is selected. The new name is set in place, and its
        /// PropertyChanged handler re-raises the dirty state.
        /// </summary>
        private async Task OnRenameConfigAsync()
        {
            InputDialogResult result =
                await _dialogService.ShowInputAsync("Rename configuration",
                    "Please give a unique name to this configuration:", ConfigRenameValidator);

            if (result.Success)
            {
                _selectedConfiguration!.Name = result.Input!;
            }
        }

        /// <summary>
        /// Returning the selected configuration's own name in any casing is accepted, so "Daily"
        /// can become "daily". Any other name goes through the length and uniqueness checks.
        /// </summary>
        private InputValidationResult ConfigRenameValidator(string input)
        {
            if (_selectedConfiguration != null &&
                _selectedConfiguration.Name.Equals(input, StringComparison.InvariantCultureIgnoreCase))
            {
                return InputValidationResult.Success;
            }

            return ConfigNameValidator(input);
        }

        /// <summary>
        /// Holds the ids of deleted configurations that had a scheduled-task link. Their tasks are
        /// removed only on save, and the set is emptied on load and after each save.
        /// </summary>
        private readonly HashSet<Guid> _deletedConfigs;

        /// <summary>
        /// The link check reads the saved app config, so an unsaved new configuration never needs
        /// confirmation and is never queued. After removal, the item before the removed one is
        /// selected. Removing index 0 gives -1, ElementAtOrDefault returns null, and the first item
        /// is chosen instead; an empty list leaves nothing selected.
        /// </summary>
        private async Task OnDeleteConfigAsync()
        {
            if (SelectedConfiguration == null)
            {
                return;
            }
            
            if (_appConfig.ScheduledTasks.Any(st => st.TransferConfigId == SelectedConfiguration.Id))
            {
                if (await _dialogService.ShowConfirmAsync("Delete config?", 
                        "This configuration has a scheduled task linked to it. If you delete it, the task will be deleted as well. Are you sure?", 
                        "Delete", "Cancel") != MessageDialogResult.Affirmative)
                {
                    return;
                }
            
                _deletedConfigs.Add(SelectedConfiguration.Id);
            }

            var previousIndex = Configurations.IndexOf(SelectedConfiguration) - 1;
            Configurations.Remove(SelectedConfiguration);
            SelectedConfiguration = Configurations.ElementAtOrDefault(previousIndex) ?? Configurations.FirstOrDefault();
        }

        /// <summary>
        /// Raises every property that depends on dirtiness, validity or save progress. It runs on
        /// collection changes, configuration property changes, and when a save starts and ends.
        /// </summary>
        private void NotifyChanges()
        {
            OnPropertyChanged(nameof(CanSaveSettings));
            OnPropertyChanged(nameof(CanDiscardSettings));
            OnPropertyChanged(nameof(AllConfigsValid));
            OnPropertyChanged(nameof(HasInvalidConfigs));
        }

        /// <summary>
        /// Equality is decided by AreEqual on a freshly mapped list, so reverting an edit by hand
        /// makes the list clean again.
        /// </summary>
        public bool IsDirty()
        {
            var configEntities = Configurations.Select(c => c.MapToEntity()).ToList();
            return !_appConfig.AreEqual(configEntities);
        }
    }
}
