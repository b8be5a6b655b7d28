// Written from its users in 039 and 040 (a moment picked in dialogs and report filters: Value read and set,
// ValueChanged handled, Dispose called when the filter goes).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A date and time typed in the culture's general format; raises ValueChanged when it changes.</summary>
    public class DateTimePicker : TextBox, IDisposable
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimePicker)d).OnValueChanged()));

        public DateTimePicker()
        {
            ShowValue();
        }

        public event EventHandler ValueChanged;

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void OnValueChanged()
        {
            ShowValue();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ShowValue()
        {
            Text = Value.ToString("G", CultureInfo.CurrentCulture);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            DateTime typed;
            if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out typed))
                Value = typed < MinDate ? MinDate : typed > MaxDate ? MaxDate : typed;
            ShowValue();
        }

        public void Dispose()
        {
            ValueChanged = null;
        }

        /// <summary>The earliest moment a typed value may be (054's permission dialog); an earlier one is taken as it.</summary>
        public DateTime MinDate { get; set; } = DateTime.MinValue;

        /// <summary>The latest moment a typed value may be; a later one is taken as it.</summary>
        public DateTime MaxDate { get; set; } = DateTime.MaxValue;

        /// <summary>Whether the picker shows its calendar and clock icons beside the text (054's tile "go to time" popup hides them).</summary>
        public bool AreIconsVisible { get; set; } = true;
    }
}
