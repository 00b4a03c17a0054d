/*
 * Scales a double binding value by the factor parsed from the string parameter and divides by it
 * on the way back; with "2", 3 becomes 6 and 6 returns to 3.
 */
using System;
using System.Windows.Data;

namespace BarModelMaker.ValueConverters
{
    public class DoubleMultiplicationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number = (double)value;
            double factor = Double.Parse((string)parameter);

            return number * factor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number = (double)value;
            double factor = Double.Parse((string)parameter);

            return number / factor;
        }
    }
}
