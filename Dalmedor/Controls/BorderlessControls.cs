/*
 * Subclasses of the Xamarin.Forms Entry, Picker, DatePicker and TimePicker. The entry adds
 * nothing, and each picker adds only a bindable AlignRight flag that defaults to false. The code
 * here only stores the flag, so removing the border or aligning the text is left to whatever code
 * reads these types.
 */
using Xamarin.Forms;

namespace Dalmedor.Controls
{
    /// <summary>
    /// Input controls drawn without their platform border; AlignRight puts the text on the right.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }

    public class BorderlessPicker : Picker
    {
        /// <summary>
        /// Each picker registers its own property with itself as owner type, so the three
        /// AlignRight properties are distinct and a value set on one picker type is not read by
        /// another.
        /// </summary>
        public static readonly BindableProperty AlignRightProperty =
            BindableProperty.Create(nameof(AlignRight), typeof(bool), typeof(BorderlessPicker), false);

        public bool AlignRight
        {
            get { return (bool)GetValue(AlignRightProperty); }
            set { SetValue(AlignRightProperty, value); }
        }
    }

    public class BorderlessDatePicker : DatePicker
    {
        public static readonly BindableProperty AlignRightProperty =
            BindableProperty.Create(nameof(AlignRight), typeof(bool), typeof(BorderlessDatePicker), false);

        public bool AlignRight
        {
            get { return (bool)GetValue(AlignRightProperty); }
            set { SetValue(AlignRightProperty, value); }
        }
    }

    public class BorderlessTimePicker : TimePicker
    {
        public static readonly BindableProperty AlignRightProperty =
            BindableProperty.Create(nameof(AlignRight), typeof(bool), typeof(BorderlessTimePicker), false);

        public bool AlignRight
        {
            get { return (bool)GetValue(AlignRightProperty); }
            set { SetValue(AlignRightProperty, value); }
        }
    }
}
