/*
 * Two-value enum choosing day or hour as the trigger interval unit.
 */
namespace Pridevo.HttpTransfer.Gui.Views.ScheduledTask;

public enum TriggerIntervalType
{
    Day,
    Hour
}
