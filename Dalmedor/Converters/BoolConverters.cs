/*
 * Value converters for bindings that turn a bool into its opposite, a font weight, one of two
 * colours or one of two strings. All of them treat anything other than a true bool (null, false or
 * another type) as false. Only InvertBoolConverter converts back; the others throw
 * NotSupportedException, so they suit one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dalmedor.Converters
{
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-bool values give true here.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack uses the same test, so a two-way binding round-trips: true becomes false
            // and false becomes true.
            return !(value is bool b && b);
        }
    }

    /// <summary>
    /// Bold for true; the parameter "invert" makes it bold for false.
    /// </summary>
    public class BoolToBoldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isBold = value is bool b && b;
            // Only the exact lowercase string inverts; any other parameter, null included, is
            // ignored.
            if ((parameter as string) == "invert")
            {
                isBold = !isBold;
            }

            return isBold ? FontAttributes.Bold : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class BoolToColorConverter : IValueConverter
    {
        public Color TrueColor { get; set; }

        public Color FalseColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueColor : FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Chooses between the two values of a "trueValue::falseValue" parameter. A type prefix such as
    /// "string==" may stand before them.
    /// </summary>
    public class SwitchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string: a non-string throws InvalidCastException, and null
            // makes IndexOf throw. For "string==Startdatum::Datum", typeEnd is 6 and values
            // becomes "Startdatum::Datum". The prefix is dropped unread, so the result is a string
            // whatever type it names.
            var values = (string)parameter;
            var typeEnd = values.IndexOf("==", StringComparison.Ordinal);
            if (typeEnd >= 0)
            {
                values = values.Substring(typeEnd + 2);
            }

            var choices = values.Split(new[] { "::" }, StringSplitOptions.None);
            // Continuing the example, choices is ["Startdatum", "Datum"] and true gives
            // "Startdatum". With no "::" there is one element, so a false value throws
            // IndexOutOfRangeException; parts after the second are ignored.
            return value is bool b && b ? choices[0] : choices[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
