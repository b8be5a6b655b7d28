/*
 * A TextBox tied to an int Value that is clamped into Minimum and Maximum by coercion. Typed text
 * becomes Value whenever it parses, and every change of Value rewrites the text. On losing focus,
 * the text is reset to Value, so text that never parsed is dropped.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A text box of a whole number between <see cref="Minimum"/> and <see cref="Maximum"/>; other text is not taken.</summary>
    public class IntegerTextBox : TextBox
    {
        /// <summary>
        /// Coercion clamps every value set, and the change callback rewrites the text. Changing
        /// Minimum or Maximum later does not re-clamp the current Value; only later sets are
        /// clamped.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(int), typeof(IntegerTextBox),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((IntegerTextBox)d).ShowValue(), (d, v) => ((IntegerTextBox)d).Clamp((int)v)));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(int), typeof(IntegerTextBox), new PropertyMetadata(int.MinValue));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(IntegerTextBox), new PropertyMetadata(int.MaxValue));

        public IntegerTextBox()
        {
            ShowValue();
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Parsing uses the current culture. With Maximum 100, typing 250 gives Value 100 and
            // the text is rewritten to 100, unless Value was already 100; then no change fires and
            // 250 stays until focus is lost.
            if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int value))
                Value = value;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // The text is put back to the stored Value, so partial or invalid input such as a lone
            // minus sign is dropped.
            ShowValue();
        }

        private object Clamp(int value)
        {
            return value < Minimum ? Minimum : value > Maximum ? Maximum : value;
        }

        private void ShowValue()
        {
            string text = Value.ToString(CultureInfo.CurrentCulture);
            // The comparison keeps Text from being set again, which would raise OnTextChanged and
            // parse the same number once more.
            if (Text != text)
                Text = text;
        }
    }
}
