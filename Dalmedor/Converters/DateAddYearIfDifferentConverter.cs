using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Dalmedor.Tools;
using Xamarin.Forms;

namespace Dalmedor.Converters
{
    /// <summary>
    /// Formats a date through DateFormatter.AddYearIfDifferent. In a parameter with brackets, e.g.
    /// "[dddd d MMMM] om [HH:mm] uur", each bracketed part is a format and the rest stays as text.
    /// </summary>
    public class DateAddYearIfDifferentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
            {
                return value;
            }

            var format = parameter as string;
            if (format != null && format.Contains("["))
            {
                return Regex.Replace(format, @"\[([^\]]*)\]", m => DateFormatter.AddYearIfDifferent(m.Groups[1].Value, date));
            }

            return DateFormatter.AddYearIfDifferent(format, date);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
