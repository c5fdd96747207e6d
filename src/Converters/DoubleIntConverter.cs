using System;
using System.Globalization;
using System.Windows.Data;

namespace Pridevo.HttpTransfer.Gui.Converters;

/// <summary>
///     Converts <see cref="double"/> to <see cref="int"/> and vice versa
/// </summary>
public class DoubleIntConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Source to view; an int 7 becomes the double 7.0.
        return System.Convert.ToDouble(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // ToInt32 rounds to the nearest even integer, so 3.5 becomes 4; a value outside the int
        // range throws.
        return System.Convert.ToInt32(value);
    }
}
