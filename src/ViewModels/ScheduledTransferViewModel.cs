/*
 * Keeps two lists in step: transfer configurations that already have a Windows Task Scheduler
 * task, each wrapped in a TaskViewModel, and those that have none yet. Initialize rebuilds both
 * lists from the app config and the scheduler, and it runs again whenever a TransferConfigChanged
 * message arrives. Adding a task registers a disabled scheduler task, moves the configuration
 * across and saves the link in the app config. A TaskDeleted event from a task model moves its
 * configuration back. A one-second timer, switched by ToggleUiTimer, asks each task model to
 * re-raise its notifications.
 */
using Pridevo.HttpTransfer.Gui.Messages;
using Pridevo.HttpTransfer.Gui.Models;
using Pridevo.HttpTransfer.Gui.Views.ScheduledTask;
using Pridevo.HttpTransfer.Shared;
using Pridevo.HttpTransfer.Shared.Entities;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32.TaskScheduler;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Task = System.Threading.Tasks.Task;

namespace Pridevo.HttpTransfer.Gui.ViewModels
{
    public class ScheduledTransferViewModel : BaseViewModel
    {
        private readonly Serilog.ILogger _logger;
        private readonly IAppConfig _appConfig;
        /// <summary>
        /// Created stopped in the constructor, so nothing is refreshed until ToggleUiTimer(true) is
        /// called.
        /// </summary>
        private readonly DispatcherTimer _dispatcherTimer;

        public ScheduledTransferViewModel(Serilog.ILogger logger, IAppConfig appConfig, IMessenger messenger)
        {
            DisplayName = "Scheduled Transfer";
            _logger = logger;
            _appConfig = appConfig;

            ScheduledTasks = new ObservableCollection<TaskViewModel>();

            AddTaskCommand = new AsyncRelayCommand<TransferConfigurationModel>(OnAddTaskAsync);
            OpenLogsFolderCommand = new AsyncRelayCommand(OnOpenLogsFolderAsync);

            // Used to monitor tasks state now
            _dispatcherTimer = new()
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            // Any exception from a refresh is swallowed so it does not escape the dispatcher tick,
            // and the next tick tries again one second later.
            _dispatcherTimer.Tick += (_, _) =>
            {
                try
                {
                    foreach (var task in ScheduledTasks)
                    {
                        task.NotifyProperties();
                    }
                }
                catch
                {
                    // ignored
                }
            };

            // No tasks have been created, show all configurations
            UnTaskedConfigurations = new ObservableCollection<TransferConfigurationModel>();
            // Both derived properties depend on the count, so they are re-raised on every add,
            // remove or clear, including the clears made by Reset.
            UnTaskedConfigurations.CollectionChanged += (_, _) =>
            {
                OnPropertyChanged(nameof(AnyUnTaskedConfigurations));
                OnPropertyChanged(nameof(NewTaskButtonText));
            };

            // Saving on the configuration screen sends this message, and both lists are then
            // rebuilt from scratch.
            messenger.Register<TransferConfigChanged>(this, (_, _) => Initialize());
        }

        /// <summary>
        /// Used only by the designer, and it throws outside design mode; the logger, app config and
        /// timer stay unset, so only the sample collections can be used.
        /// </summary>
        public ScheduledTransferViewModel()
        {
            DesignerHelper.ThrowIfNotInDesignMode();
            DisplayName = "Scheduled Transfer";

            UnTaskedConfigurations = new ObservableCollection<TransferConfigurationModel>
            {
                new(Guid.NewGuid(), "designer 1")
            };

            ScheduledTasks = new ObservableCollection<TaskViewModel>
            {
                new()
            };
        }


        public ObservableCollection<TransferConfigurationModel> UnTaskedConfigurations { get; }
        public bool AnyUnTaskedConfigurations => UnTaskedConfigurations.Count > 0;

        public string NewTaskButtonText => (AnyUnTaskedConfigurations) ?
            "New Task" :
            "New Task (No configs to map)";


        // Used to create a task, configuration dropdown
        public AsyncRelayCommand<TransferConfigurationModel> AddTaskCommand { get; }
        /// <summary>
        /// A null parameter does nothing. The scheduler task is registered before any list or
        /// config change, so if CreateScheduledTask throws, the lists and the app config are left
        /// as they were. The saved entry stores model.TaskId as TransferConfigId, which Initialize
        /// later matches against the configuration's Id.
        /// </summary>
        private async Task OnAddTaskAsync(TransferConfigurationModel? configModel)
        {
            if (configModel == null)
            {
                return;
            }

            var scheduledTask = CreateScheduledTask(configModel.ConfigId);
            TaskViewModel model = new(configModel, scheduledTask);
            model.TaskDeleted += OnTaskDeleted;
            ScheduledTasks.Add(model);
            UnTaskedConfigurations.Remove(configModel);

            _appConfig.ScheduledTasks.Add(new ScheduledTaskEntity
            {
                TransferConfigId = model.TaskId
            });
            await _appConfig.SaveAsync();
        }

        /// <summary>
        /// Ignores senders that are not a TaskViewModel. The configuration becomes available for a
        /// new task again, and the model is disposed once it is out of the list.
        /// </summary>
        private void OnTaskDeleted(object? sender, EventArgs e)
        {
            if (sender is TaskViewModel model)
            {
                ScheduledTasks.Remove(model);
                UnTaskedConfigurations.Add(model.Config);
                model.Dispose();
            }
        }

        public ObservableCollection<TaskViewModel> ScheduledTasks { get; }

        /// <summary>
        /// Entries missing an Id or a Name are skipped with a warning. A configuration whose saved
        /// link points to a task the scheduler no longer has is also skipped with a warning, so it
        /// appears in neither list. SingleOrDefault throws if two saved links share one
        /// configuration id. The task name is the prefix followed by the Guid in its default string
        /// form, which is the same name CreateScheduledTask registers.
        /// </summary>
        public void Initialize()
        {
            Reset();

            foreach (var tce in _appConfig.TransferConfigs)
            {
                if (tce.Id == null || tce.Name == null)
                {
                    _logger.Warning("Transfer configuration entry corrupt, Id or Name is missing.");
                    continue;
                }

                TransferConfigurationModel configModel = new(tce.Id.Value, tce.Name);

                // if no scheduled task was found in JSON for this config id, then add to untasked
                var taskEntity = _appConfig.ScheduledTasks?.SingleOrDefault(st => st.TransferConfigId == tce.Id);
                if (taskEntity != null)
                {
                    var taskName = $"{AppConstants.TaskNamePrefix}{taskEntity.TransferConfigId}";
                    var createdTask = TaskService.Instance.GetTask(taskName);
                    if (createdTask == null)
                    {
                        _logger.Warning($"Task \"{taskName}\" was not found in Windows Task Scheduler, skipping...");
                        continue;
                    }

                    TaskViewModel model = new(configModel, createdTask);
                    model.TaskDeleted += OnTaskDeleted;
                    ScheduledTasks.Add(model);
                }
                else
                {
                    UnTaskedConfigurations.Add(configModel);
                }
            }
        }

        /// <summary>
        /// Disposes each task model before the lists are emptied, so models that leave the list are
        /// released rather than just dropped.
        /// </summary>
        private void Reset()
        {
            foreach (var task in ScheduledTasks)
            {
                task.Dispose();
            }

            ScheduledTasks.Clear();
            UnTaskedConfigurations.Clear();
        }

        /// <summary>
        /// Builds a task that starts disabled, runs under the local system service account, is
        /// stopped after 12 hours, and launches the console transfer executable with the quoted
        /// configuration Guid as its argument. It is registered in the scheduler's root folder
        /// under the prefix plus the Guid. A null result becomes an exception, which OnAddTaskAsync
        /// lets propagate.
        /// </summary>
        private static Microsoft.Win32.TaskScheduler.Task CreateScheduledTask(Guid configurationId)
        {
            var taskDef = TaskService.Instance.NewTask();

            // same as seen in windows
            taskDef.RegistrationInfo.Author = "dordeRo File Poller";
            taskDef.RegistrationInfo.Source = "dordeRo File Poller";
            taskDef.RegistrationInfo.Description =
                "This task runs the console version of the dordeRo File Poller, which transfers a file between HTTP/S servers.";
            taskDef.RegistrationInfo.Date = DateTime.Now;

            // task should be stopped after running 12 hrs
            taskDef.Settings.ExecutionTimeLimit = TimeSpan.FromHours(12);

            // disable scheduled task on creation
            taskDef.Settings.Enabled = false;

            // run as system
            taskDef.Principal.LogonType = TaskLogonType.ServiceAccount;
            taskDef.Principal.UserId = "NT AUTHORITY\\SYSTEM";

            taskDef.Actions.Add(AppConstants.ConsoleTransferConsoleExe, $"\"{configurationId}\"",
                AppConstants.ConsoleTransferWorkingDir);

            var createdTask = TaskService.Instance.RootFolder.RegisterTaskDefinition(
                $"{AppConstants.TaskNamePrefix}{configurationId}", taskDef);

            if (createdTask == null)
            {
                throw new Exception(
                    "Failed to create task, do you have enough permissions?");
            }

            return createdTask;
        }

        public AsyncRelayCommand OpenLogsFolderCommand { get; }

        private static async Task OnOpenLogsFolderAsync()
        {
            await FileSystemOperations.OpenLogsFolderAsync();
        }

        /// <summary>
        /// Passing true starts the one-second refresh of the task models, and passing false stops
        /// it.
        /// </summary>
        public void ToggleUiTimer(bool start)
        {
            if (start)
            {
                _dispatcherTimer.Start();
            }
            else
            {
                _dispatcherTimer.Stop();
            }
        }
    }
}
