/*
 * Converts a value to Visible when its string form parses as an integer of zero or more, and to
 * Hidden otherwise; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    public class RuleVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int temp;
            if (value == null || !int.TryParse(value.ToString(), out temp))
            {
                return Visibility.Hidden;
            }

            // For example, -1 gives Hidden, while 0 or 3 gives Visible.
            return (temp >= 0) ?  Visibility.Visible :Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
