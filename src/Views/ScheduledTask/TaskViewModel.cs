using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Pridevo.HttpTransfer.Gui.Models;
using Pridevo.HttpTransfer.Gui.Services;
using Pridevo.HttpTransfer.Gui.ViewModels;
using Pridevo.HttpTransfer.ConsoleTransfer;
using Pridevo.HttpTransfer.Shared;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32.TaskScheduler;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace Pridevo.HttpTransfer.Gui.Views.ScheduledTask;

/// <summary>
/// View model object for a task
/// </summary>
public class TaskViewModel : BaseViewModel, IDisposable
{
    private readonly IDialogService _dialogService;
    private readonly IAppConfig _appConfig;
    private Task _scheduledTask;

    public TaskViewModel(TransferConfigurationModel config, Task task)
    {
        Config = config;
        DisplayName = $"Task for config: \"{config.ConfigName}\"";

        _dialogService = Ioc.Default.GetRequiredService<IDialogService>();
        _appConfig = Ioc.Default.GetRequiredService<IAppConfig>();
        _scheduledTask = task;
        // Scheduler-side property changes refresh every displayed field, including each trigger
        // row.
        _scheduledTask.PropertyChanged += (_, _) => NotifyProperties();

        Triggers = new ObservableCollection<TaskTriggerViewModel>();
        // Adding or removing a trigger changes TriggersInfo, so the whole view refreshes.
        Triggers.CollectionChanged += (_, _) => NotifyProperties();

        foreach (var trigger in task.Definition.Triggers)
        {
            // Each trigger already exists in this definition, so the checking constructor cannot
            // throw here.
            var taskTrigger =  new TaskTriggerViewModel(task, trigger);
            taskTrigger.TriggerDeleted += OnTriggerDeleted;
            taskTrigger.TriggerUpdated += (_, _) => NotifyProperties();
            Triggers.Add(taskTrigger);
        }

        DeleteTaskCommand = new AsyncRelayCommand(OnDeleteTaskAsync);
        RunStopTaskNowCommand = new RelayCommand(OnRunOrStopTaskNow);
        AddTriggerCommand = new RelayCommand(OnAddTrigger);
    }

    /// <summary>
    /// Constructor for the designer experience
    /// </summary>
    public TaskViewModel()
    {
        DesignerHelper.ThrowIfNotInDesignMode();
        DisplayName = "Design config";
        Triggers = new ObservableCollection<TaskTriggerViewModel>
            { new() };
    }

    /// <summary>
    /// The transfer configuration the task is associated with
    /// </summary>
    public TransferConfigurationModel Config { get; }

    /// <summary>
    /// Gets the task Guid ID
    /// </summary>
    public Guid TaskId => Config.ConfigId;

    /// <summary>
    /// The underlying scheduled task
    /// </summary>
    public Task ScheduledTask
    {
        get => _scheduledTask;
        set => SetProperty(ref _scheduledTask, value);
    }

    /// <summary>
    /// The triggers of the task
    /// </summary>
    public ObservableCollection<TaskTriggerViewModel> Triggers { get; }

    /// <summary>
    /// Additional info for the triggers
    /// </summary>
    public string TriggersInfo => $"{Triggers.Count} ({Triggers.Count(t => t.Enabled)} active)";

    /// <summary>
    /// The result of the last task run
    /// </summary>
    public int? LastTaskResult => _scheduledTask.LastTaskResult;

    /// <summary>
    /// Positive results are shown as hex, for example 267011 becomes "0x41303"; zero and negative
    /// values stay decimal.
    /// </summary>
    public string? LastTaskResultDisplay => LastTaskResult is > 0 ? $"0x{LastTaskResult:X}" : LastTaskResult?.ToString();
    /// <summary>
    /// 0 to -3 are the transfer's own exit codes; any other value is looked up as a Task Scheduler
    /// error message.
    /// </summary>
    public string? LastTaskResultReason => LastTaskResult switch
    {
        Program.TransferSuccess => "(Transfer success)",
        Program.TransferFailed => "(Transfer failed)",
        Program.ConfigurationError => "(Configuration Error)",
        Program.InvalidParameters => "(Invalid Parameters)",
        null => "(Unknown)",
        _ => $"({InteropHelper.GetTaskSchedulerErrorMessage(LastTaskResult.Value)})",
    };

    /// <summary>
    /// The date and time of the last task run
    /// </summary>
    public DateTime? LastRunTime => _scheduledTask.LastRunTime;

    /// <summary>
    /// The date and time of next task run, if applicable
    /// </summary>
    public DateTime? NextRunTime => _scheduledTask.NextRunTime;

    /// <summary>
    /// The current state of the task
    /// </summary>
    public TaskState? State => _scheduledTask.State;

    /// <summary>
    /// Command for deleting the task
    /// </summary>
    public AsyncRelayCommand DeleteTaskCommand { get; }

    /// <summary>
    /// Occurs when the task was deleted
    /// </summary>
    public event EventHandler? TaskDeleted;
    public async System.Threading.Tasks.Task OnDeleteTaskAsync()
    {
        var result = await _dialogService.ShowConfirmAsync(
            "Delete task?",
            "Are you sure you want to delete this task and all of its triggers?",
            "Delete",
            "Cancel");
        if (result == MessageDialogResult.Affirmative)
        {
            // The task is deleted first, then its entry is removed from the app config and saved,
            // so a failed delete leaves the config unchanged.
            TaskService.Instance.RootFolder.DeleteTask(ScheduledTask.Name, true);
            // Removes every entry for this configuration, not just the first.
            _appConfig.ScheduledTasks.RemoveAll(st => st.TransferConfigId == TaskId);
            await _appConfig.SaveAsync();
            TaskDeleted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Command for creating a new trigger on the task
    /// </summary>
    public RelayCommand AddTriggerCommand { get; }

    /// <summary>
    /// Adds a trigger to the task. Occurs only when user wants to add a trigger
    /// </summary>
    public void OnAddTrigger()
    {
        // This constructor adds the trigger to the task and registers it immediately, before the
        // user edits it.
        var triggerVm = new TaskTriggerViewModel(_scheduledTask);
        triggerVm.TriggerDeleted += OnTriggerDeleted;
        triggerVm.TriggerUpdated += (_, _) => NotifyProperties();
        Triggers.Add(triggerVm);
    }

    private void OnTriggerDeleted(object? sender, EventArgs e)
    {
        if (sender is TaskTriggerViewModel triggerVm)
        {
            Triggers.Remove(triggerVm);
            // The row is removed from the collection before disposing, so the UI never binds to a
            // disposed trigger.
            triggerVm.Dispose();
        }
    }

    /// <summary>
    /// Command for toggling task between run/stop
    /// </summary>
    public RelayCommand RunStopTaskNowCommand { get; }

    public string RunStopButtonContent => IsTaskRunning ? "Stop" : "Run";
    public bool IsTaskReady => _scheduledTask.State == TaskState.Ready;
    public bool IsTaskRunning => _scheduledTask.State == TaskState.Running;
    public bool IsTaskNotRunning => !IsTaskRunning;
    /// <summary>
    /// Run/Stop is allowed only when the task is Ready or Running; disabled or queued tasks cannot
    /// be toggled.
    /// </summary>
    public bool CanClickRunStopButton => IsTaskReady || IsTaskRunning;

    // Occurs when user wants to run the task right away. Can also be used to stop task once it has
    // started
    private void OnRunOrStopTaskNow()
    {
        try
        {
            if (IsTaskRunning)
            {
                _scheduledTask.Stop();
            }
            else
            {
                _scheduledTask.Run();
            }
        }
        finally
        {
            // Refreshes even when Run or Stop throws, so the button reflects the real state; the
            // exception still propagates.
            NotifyProperties();
        }
    }

    /// <summary>
    /// Notify UI properties have updated
    /// </summary>
    public void NotifyProperties()
    {
        OnPropertyChanged(nameof(LastTaskResult));
        OnPropertyChanged(nameof(LastTaskResultDisplay));
        OnPropertyChanged(nameof(LastTaskResultReason));
        OnPropertyChanged(nameof(LastRunTime));
        OnPropertyChanged(nameof(NextRunTime));
        OnPropertyChanged(nameof(State));

        OnPropertyChanged(nameof(IsTaskReady));
        OnPropertyChanged(nameof(IsTaskRunning));
        OnPropertyChanged(nameof(IsTaskNotRunning));
        OnPropertyChanged(nameof(CanClickRunStopButton));

        OnPropertyChanged(nameof(RunStopButtonContent));

        OnPropertyChanged(nameof(ScheduledTask));

        OnPropertyChanged(nameof(TriggersInfo));

        // Trigger rows are refreshed too because they show values read from the same task.
        foreach (var trigger in Triggers)
            trigger.NotifyProperties();
    }

    public void Dispose()
    {
        foreach (var trigger in Triggers)
        {
            trigger.Dispose();
        }
        // The task is disposed after its triggers, since this view model owns both.
        _scheduledTask.Dispose();
    }
}
