using System.ComponentModel;

namespace Pridevo.HttpTransfer.Shared;

public static class InteropHelper
{
    /// <summary>
    /// The system's message text for a Task Scheduler result code.
    /// </summary>
    public static string GetTaskSchedulerErrorMessage(int resultCode) => new Win32Exception(resultCode).Message;
}
