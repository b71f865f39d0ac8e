/*
 * Maps a type name to its position in a fixed list of five names, so a string value can be bound
 * to an integer index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    ///     Value Converter used to convert files types.
    /// </summary>
    public class SelectedTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-string input yields null rather than an index.
            if ((value == null) || !(value is string))
            {
                return null;
            }


            var types = new List<String>();
            types.Add("Nenasnimljeno");
            types.Add("Dokaz");
            types.Add("Dokaz SMIT");
            types.Add("Sto");
            types.Add("Preuzet aud");

            // An unlisted name falls back to index 0, the first entry. For example, "Sto" gives 3,
            // and a name not in the list gives 0.
            return types.IndexOf(value.ToString()) >= 0 ? types.IndexOf(value.ToString()) : 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the incoming value unchanged, so a two-way binding writes the index back to
            // the source, not the name.
            return value;
        }
    }
}
