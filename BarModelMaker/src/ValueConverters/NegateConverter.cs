/*
 * Inverts boolean binding values in both directions, turning true into false and back; a value of
 * any other type passes through unchanged either way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BarModelMaker.ValueConverters
{
    public class NegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }

            return value;
        }
    }
}
