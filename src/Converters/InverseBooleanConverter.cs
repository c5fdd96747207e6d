/*
 * One-way WPF converter that negates a bool value. It rejects any target type other than bool, and
 * ConvertBack always throws, so it fits only OneWay bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Pridevo.HttpTransfer.Gui.Converters;

[ValueConversion(typeof(bool), typeof(bool))]
public class InverseBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (targetType != typeof(bool))
        {
            throw new InvalidOperationException("Target type must be a boolean");
        }

        return !(bool)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
