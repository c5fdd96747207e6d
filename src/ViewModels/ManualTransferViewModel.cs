/*
 * Runs HTTP file transfers on demand, for one chosen transfer configuration or for all of them,
 * and reports each step to an on-screen log and to Serilog. Initialize fills the selection list
 * from the app config, with an "[ALL]" entry under Guid.Empty first. It runs again whenever a
 * TransferConfigChanged message arrives, which resets the selection to "[ALL]".
 * ManualTransferCommand toggles: an invocation with no run active starts one and creates
 * _cancellationSource, while an invocation during a run cancels it. The button text follows the
 * command's IsRunning state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Gui.Helpers;
using Pridevo.HttpTransfer.Gui.Messages;
using Pridevo.HttpTransfer.Gui.Models;
using Pridevo.HttpTransfer.Shared;
using Serilog;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace Pridevo.HttpTransfer.Gui.ViewModels
{
    public class ManualTransferViewModel : BaseViewModel
    {
        private readonly ILogger _logger;
        private readonly IHttpFileTransferClient _httpFileTransferClient;
        private readonly IAppConfig _appConfig;

        public ManualTransferViewModel(ILogger logger, IMessenger messenger,
            IHttpFileTransferClient httpFileTransferClient, IAppConfig appConfig)
        {
            DisplayName = "Manual Transfer";

            _logger = logger;
            Messenger = messenger;
            _httpFileTransferClient = httpFileTransferClient;
            _appConfig = appConfig;

            TransferConfigurations = new ObservableCollection<TransferConfigurationModel>();

            // Client info events reach only the on-screen log, while errors go to both Serilog and
            // the on-screen log; GuiLogger may be null here, hence the null-conditional calls.
            _httpFileTransferClient.HttpInfo += (_, s) => { GuiLogger?.Info(s); };
            _httpFileTransferClient.HttpError += (_, err) =>
            {
                logger.Error(err.Item1, err.Item2);
                GuiLogger?.Error(err.Item1);
            };

            // A second invocation while a run is active cancels it, so concurrent executions must
            // be allowed.
            ManualTransferCommand = new AsyncRelayCommand(OnManualTransfer, AsyncRelayCommandOptions.AllowConcurrentExecutions);
            // The command raises PropertyChanged when IsRunning changes, so the button flips
            // between "Cancel" and "Start manual transfer" as runs start and end.
            ManualTransferCommand.PropertyChanged += (_, _) => UpdateTransferButtonText();

            OpenLogsFolderCommand = new AsyncRelayCommand(OnOpenLogsFolderAsync);

            //set initial state.
            UpdateTransferButtonText();

            //register for config changes:
            Messenger.Register<TransferConfigChanged>(this, (_, _) => Initialize());
        }

        public ManualTransferViewModel()
        {
            //parameterless constructor is only for designer
            DesignerHelper.ThrowIfNotInDesignMode();

            DisplayName = "Manual Transfer";
            TransferButtonText = "Start manual transfer";
        }

        #region Properties

        public ObservableCollection<TransferConfigurationModel> TransferConfigurations { get; }

        private TransferConfigurationModel _selectedTransferConfiguration;

        public TransferConfigurationModel SelectedTransferConfiguration
        {
            get => _selectedTransferConfiguration;
            set => SetProperty(ref _selectedTransferConfiguration, value);
        }

        /// <summary>
        /// Assigned from outside this class; every write in this class uses ?. so transfers still
        /// run while it is unset.
        /// </summary>
        public RichTextBoxLogger GuiLogger { get; set; }

        public IMessenger Messenger { get; }

        #endregion

        #region Commands 

        public AsyncRelayCommand ManualTransferCommand { get; }
        public AsyncRelayCommand OpenLogsFolderCommand { get; }

        private string _transferButtonText;

        public string TransferButtonText
        {
            get => _transferButtonText;
            set => SetProperty(ref _transferButtonText, value);
        }

        private void UpdateTransferButtonText()
        {
            TransferButtonText = ManualTransferCommand.IsRunning ? "Cancel" : "Start manual transfer";
        }

        #endregion

        public void Initialize()
        {
            // The previous selection is dropped, so after every reload the selection is the
            // "[ALL]" entry.
            SelectedTransferConfiguration = null;
            TransferConfigurations.Clear();

            // Guid.Empty marks "[ALL]"; OnManualTransfer treats it, like a null selection, as
            // "every config".
            var allTransferConfigModel = new TransferConfigurationModel(Guid.Empty, "[ALL]");
            TransferConfigurations.Add(allTransferConfigModel);

            SelectedTransferConfiguration = allTransferConfigModel;

            foreach (var tc in _appConfig.TransferConfigs)
            {
                // Entries without Id or Name cannot be listed or matched by Id, so they are
                // skipped with a warning instead of failing the whole list.
                if (!tc.Id.HasValue || tc.Name == null)
                {
                    _logger.Warning("Transfer configuration entry corrupt, Id or Name is missing.");
                    continue;
                }

                var tcm = new TransferConfigurationModel(tc.Id.Value, tc.Name);
                TransferConfigurations.Add(tcm);
            }
        }

        /// <summary>
        /// Non-null while a run holds it; its presence is what turns the next command invocation
        /// into a cancel.
        /// </summary>
        private CancellationTokenSource _cancellationSource;

        /// <summary>
        /// Transfers the selected configs one after another with a shared token and counts
        /// successes and failures to build a summary when more than one config was chosen.
        /// </summary>
        private async Task OnManualTransfer()
        {
            // A source already exists, so a run is active: this invocation only cancels it and
            // returns, and the running invocation ends through its TaskCanceledException handler.
            if (_cancellationSource != null)
            {
                //cancel!
                _cancellationSource.Cancel();
                _cancellationSource.Dispose();
                _cancellationSource = null;
                return;
            }

            _cancellationSource = new CancellationTokenSource();
            var cancellationToken = _cancellationSource.Token;

            int okTransfers = 0, failedTransfers = 0;
            var cancelled = false;

            // Example: selecting a config with Id X filters to a list of zero or one entries;
            // selecting "[ALL]" uses the config list as it stands.
            var transferConfigs = SelectedTransferConfiguration == null ||
                                  SelectedTransferConfiguration.ConfigId == Guid.Empty
                ? _appConfig.TransferConfigs
                : _appConfig.TransferConfigs.Where(tc => tc.Id == SelectedTransferConfiguration.ConfigId).ToList();

            // Counted before configs without endpoints are skipped, so "[ALL]" with three configs
            // of which two are skipped still prints a summary, while a single selected config
            // never does.
            var moreThanOneLeft = transferConfigs.Count > 1;

            foreach (var tc in transferConfigs)
            {
                // A config missing either endpoint is skipped silently and counts neither as
                // success nor as failure.
                if (tc.SourceHttpConfig == null || tc.DestinationHttpConfig == null)
                {
                    continue;
                }

                GuiLogger?.Info($"Running transfer for config: {tc.Name}...");

                var sourceUri = tc.SourceHttpConfig.EvaluateUrl();
                var destUri = tc.DestinationHttpConfig.EvaluateUrl();

                try
                {
                    await _httpFileTransferClient.TransferAsync(sourceUri, destUri,
                        tc.AttachDestinationContentToForm, cancellationToken);
                    okTransfers++;

                    var msg = $"Successfully transferred data from {sourceUri} to {destUri}";
                    GuiLogger?.Success(msg);
                    _logger.Information(msg);
                }
                catch (TaskCanceledException)
                {
                    // Cancelling stops the whole run; configs after this one are never tried.
                    GuiLogger?.Info("Transfer was cancelled by user.");
                    cancelled = true;
                    break;
                }
                catch (Exception ex)
                {
                    // Any other error counts as a failure and the loop moves on to the next
                    // config.
                    failedTransfers++;
                    _logger.Error(ex, $"File transfer failed for config \"{tc.Name}\"");
                    GuiLogger?.Error(
                        $"File transfer failed for config \"{tc.Name}\". Reason: {ex.Message}");
                }
            }

            //log some additional messages if "ALL" was chosen:
            if (moreThanOneLeft)
            {
                // After a cancel the remaining configs never ran, so not all of them succeeded.
                if (okTransfers > 0 && failedTransfers == 0 && !cancelled)
                {
                    GuiLogger?.Success($"All transfers completed successfully!");
                }

                // Example: three configs with two successes and one failure give okTransfers 2 and
                // failedTransfers 1, so only this warning is printed; with all three skipped both
                // counts stay 0 and no summary appears.
                if (okTransfers > 0 && failedTransfers > 0)
                {
                    GuiLogger?.Warn("Some transfers succeeded, but some failed. See previous logs for more information.");
                }

                if (okTransfers == 0 && failedTransfers > 0)
                {
                    GuiLogger?.Error("All transfers failed. See previous logs for more information.");
                }
            }

            // Separates this run's output from the next run in the on-screen log.
            GuiLogger?.BlankLine();

            /*
             * Setting this to null makes sure we can't click "cancel" on the button after
             * the transfer operation has already completed (because the operation is cancelled in this case).
             * Only this run's source is cleared: after a cancel, a new run may already hold its own.
             */
            if (_cancellationSource?.Token == cancellationToken)
            {
                _cancellationSource.Dispose();
                _cancellationSource = null;
            }
        }

        private static async Task OnOpenLogsFolderAsync() =>
            await FileSystemOperations.OpenLogsFolderAsync();
    }
}
