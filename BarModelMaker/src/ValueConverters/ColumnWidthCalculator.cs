/*
 * Computes a width for a ListView column from the ListView passed as the binding value. The width
 * is either a fraction of the view's width or the space left over after the other columns.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;

namespace BarModelMaker.ValueConverters
{
    public class ColumnWidthCalculator : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            ListView view = value as ListView;
            GridView gridView = view.View as GridView;

            int minimumColumnWidth = 0;
            // An integer parameter is a minimum width. Any other non-null parameter is a
            // multiplier with one trailing character, parsed with the current culture, so "0.5*"
            // on a 400-wide view gives 200.
            bool isMultiplier = parameter != null && !Int32.TryParse(parameter.ToString(), out minimumColumnWidth);

            if (isMultiplier)
            {
                string str = parameter.ToString();
                double multiplier = Double.Parse(str.Substring(0, str.Length - 1));

                return view.ActualWidth * multiplier;
            }
            else
            {
                double widthSum = 0;
                // Every column except the last is summed, so the last column takes the rest: a
                // 500-wide view with columns of 100 and 150 before it yields 250, unless the
                // minimum is larger.
                for (int i = 0; i < gridView.Columns.Count - 1; i++)
                {
                    widthSum += gridView.Columns[i].ActualWidth;
                }
                double variableWidth = view.ActualWidth - widthSum;

                if (variableWidth > minimumColumnWidth)
                {
                    return variableWidth;
                }
                else
                {
                    return (double)minimumColumnWidth;
                }
            }
        }

        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
