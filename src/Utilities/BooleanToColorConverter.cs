/*
 * Turns a bound bool into a new SolidColorBrush, parsed from one fixed hex ARGB string for true
 * and another for false. The value must be a boxed bool, because the cast throws on null or any
 * other type. Converting back throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace PAS_901.Utilities
{
    public class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF01D328"));
            }
            else
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFDDDDDD"));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
