/*
 * Adds the number given as the string converter parameter to a double binding value and subtracts
 * it when converting back, so a parameter of "10" turns 5 into 15 and 15 back into 5.
 */
using System;
using System.Windows.Data;

namespace BarModelMaker.ValueConverters
{
    public class DoubleAdditionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number = (double)value;
            double addend = Double.Parse((string)parameter);

            return number + addend;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number = (double)value;
            double addend = Double.Parse((string)parameter);

            return number - addend;
        }
    }
}
