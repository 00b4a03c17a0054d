using System;
using System.Windows.Data;

namespace BarModelMaker.ValueConverters
{
    public class DoubleMultiplicationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double num1 = (double)value;
            double num2 = Double.Parse((string)parameter);

            return num1 * num2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double num1 = (double)value;
            double num2 = Double.Parse((string)parameter);

            // This undoes Convert: 10 with "4" gives 40 and goes back to 10. A parameter of "0"
            // yields infinity or NaN, since this is double division.
            return num1 / num2;
        }
    }
}
