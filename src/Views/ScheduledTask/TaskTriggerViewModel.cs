using System;
using System.Linq;
using Pridevo.HttpTransfer.Gui.Services;
using Pridevo.HttpTransfer.Gui.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32.TaskScheduler;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace Pridevo.HttpTransfer.Gui.Views.ScheduledTask;

/// <summary>
/// View model object for task trigger
/// </summary>
public class TaskTriggerViewModel : BaseViewModel, IDisposable
{
    private readonly Task _task;
    private readonly IDialogService _dialogService;
    private bool _enabled = true;
    /// <summary>
    /// A new trigger starts one hour from now, so it does not begin in the past when first
    /// registered.
    /// </summary>
    private DateTime _startBoundary = DateTime.Now.AddHours(1);
    private TriggerIntervalType _intervalType;
    private uint _repeatInterval = 1;

    /// <summary>
    /// Create from existing trigger
    /// </summary>
    public TaskTriggerViewModel(Task task, Trigger trigger)
    {
        // The trigger must already belong to the task's definition, because later updates
        // re-register the whole task and deleting removes the trigger from that same collection.
        if (task.Definition.Triggers.All(t => t.Id != trigger.Id))
            throw new ArgumentException("Trigger not found in given task");

        _task = task;
        Trigger = trigger;
        // The trigger's own values, so that the first edit does not register the defaults over
        // them. A repetition of whole days shows as days, any other as hours.
        _enabled = trigger.Enabled;
        _startBoundary = trigger.StartBoundary;
        var interval = trigger.Repetition.Interval;
        _intervalType = interval.Ticks % TimeSpan.TicksPerDay == 0 ? TriggerIntervalType.Day : TriggerIntervalType.Hour;
        _repeatInterval = (uint)(_intervalType == TriggerIntervalType.Day ? interval.TotalDays : interval.TotalHours);

        DeleteTriggerCommand = new AsyncRelayCommand(OnDeleteTriggerAsync);
        _dialogService = Ioc.Default.GetRequiredService<IDialogService>();
    }

    /// <summary>
    /// Create trigger for task
    /// </summary>
    public TaskTriggerViewModel(Task task)
    {
        _task = task;
        // A fresh Id lets the existing-trigger constructor and later lookups match this trigger by
        // Id.
        Trigger = new TimeTrigger { Id = Guid.NewGuid().ToString() };
        // Writes the default fields onto the trigger before it is added, so the registered
        // definition never holds an unset interval.
        UpdateTrigger();
        // The trigger must be in the definition before RegisterChanges, otherwise it is not saved
        // to the scheduler.
        _task.Definition.Triggers.Add(Trigger);
        _task.RegisterChanges();

        DeleteTriggerCommand = new AsyncRelayCommand(OnDeleteTriggerAsync);
        _dialogService = Ioc.Default.GetRequiredService<IDialogService>();
    }

    /// <summary>
    /// Designer-only constructor; leaves the task, trigger and commands unset and throws outside
    /// design mode.
    /// </summary>
    public TaskTriggerViewModel()
    {
        DesignerHelper.ThrowIfNotInDesignMode();
    }

    /// <summary>
    /// The underlying trigger
    /// </summary>
    public Trigger Trigger { get; }

    /// <summary>
    /// Enabled status of the trigger
    /// </summary>
    public bool Enabled
    {
        get => _enabled;
        set
        {
            SetProperty(ref _enabled, value);
            UpdateTrigger();
        }
    }

    /// <summary>
    /// The date-time at which the trigger begins
    /// </summary>
    public DateTime StartBoundary
    {
        get => _startBoundary;
        set
        {
            SetProperty(ref _startBoundary, value);
            UpdateTrigger();
        }
    }

    /// <summary>
    /// The type of interval pattern for the trigger
    /// </summary>
    public TriggerIntervalType IntervalType
    {
        get => _intervalType;
        set
        {
            SetProperty(ref _intervalType, value);
            UpdateTrigger();
        }
    }

    /// <summary>
    /// The pattern interval associated with the value of <see cref="IntervalType"/>
    /// </summary>
    public uint RepeatInterval
    {
        get => _repeatInterval;
        set
        {
            SetProperty(ref _repeatInterval, value);
            UpdateTrigger();
        }
    }

    /// <summary>
    /// Deletes the trigger
    /// </summary>
    public AsyncRelayCommand DeleteTriggerCommand { get; }

    /// <summary>
    /// Occurs when the delete command has been invoked and user confirmed deleting of the trigger
    /// </summary>
    public event EventHandler? TriggerDeleted;
    private async System.Threading.Tasks.Task OnDeleteTriggerAsync()
    {
        var result = await _dialogService.ShowConfirmAsync(
            "Delete trigger?",
            "Are you sure you want to delete this trigger?",
            "Delete", "Cancel");
        if (result == MessageDialogResult.Affirmative)
        {
            _task.Definition.Triggers.Remove(Trigger);
            // Calling UpdateTrigger after removal re-registers the task without this trigger; it
            // still writes to the removed Trigger object first, which no longer affects the
            // definition.
            UpdateTrigger();
            TriggerDeleted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Occurs when the trigger has been updated
    /// </summary>
    public event EventHandler? TriggerUpdated;
    /// <summary>
    /// Every property change re-registers the whole task with the scheduler, so each setter call
    /// costs a scheduler write.
    /// </summary>
    private void UpdateTrigger()
    {
        Trigger.Enabled = _enabled;
        Trigger.StartBoundary = _startBoundary;
        // Only Day and Hour are handled; any other interval type throws here, from inside the
        // property setter. A RepeatInterval of 1 with Day gives a 24-hour repetition.
        Trigger.Repetition.Interval = _intervalType switch
        {
            TriggerIntervalType.Day => TimeSpan.FromDays(_repeatInterval),
            TriggerIntervalType.Hour => TimeSpan.FromHours(_repeatInterval),
            _ => throw new ArgumentOutOfRangeException()
        };

        // Copies the task's current enabled state into the definition so RegisterChanges does not
        // change whether the task itself is enabled.
        _task.Definition.Settings.Enabled = _task.Enabled;
        _task.RegisterChanges();

        NotifyProperties();

        TriggerUpdated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Notify UI properties have updated
    /// </summary>
    public void NotifyProperties()
    {
        OnPropertyChanged(nameof(Enabled));
        OnPropertyChanged(nameof(StartBoundary));
        OnPropertyChanged(nameof(IntervalType));
        OnPropertyChanged(nameof(RepeatInterval));
    }

    /// <summary>
    /// Disposes only the trigger wrapper; the task is owned by TaskViewModel.
    /// </summary>
    public void Dispose()
    {
        Trigger.Dispose();
    }
}
