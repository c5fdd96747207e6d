using System;
using System.Globalization;
using System.Windows.Data;

namespace Pridevo.HttpTransfer.Gui.Converters;

/// <summary>
///     Converts <see cref="double"/> to <see cref="uint"/> and vice versa
/// </summary>
public class DoubleUIntConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Source to view; a uint 5 becomes the double 5.0.
        return System.Convert.ToDouble(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // ToUInt32 rounds to the nearest even integer, so 2.5 becomes 2; a negative value throws
        // OverflowException.
        return System.Convert.ToUInt32(value);
    }
}
