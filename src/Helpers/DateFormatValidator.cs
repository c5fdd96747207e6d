/*
 * Checks a date format string by formatting the current time with it; any exception means invalid.
 */
using System;

namespace Pridevo.HttpTransfer.Gui.Helpers;

public class DateFormatValidator
{
    public static bool IsValidDateFormat(string format)
    {
        try
        {
            DateTime.Now.ToString(format);
            return true;
        }
        catch { }
        return false;
    }
}
