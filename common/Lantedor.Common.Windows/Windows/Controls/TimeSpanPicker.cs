// Written from its users in 054 (durations of the recording settings: Value bound two way, MinValue set by code).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A duration typed as hours:minutes:seconds, kept at or above its minimum.</summary>
    public class TimeSpanPicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan), typeof(TimeSpanPicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TimeSpanPicker)d).ShowValue(), (d, v) => ((TimeSpanPicker)d).Clamp((TimeSpan)v)));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(TimeSpan), typeof(TimeSpanPicker), new PropertyMetadata(TimeSpan.MinValue));

        public TimeSpanPicker()
        {
            ShowValue();
        }

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public TimeSpan MinValue
        {
            get { return (TimeSpan)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        private object Clamp(TimeSpan value)
        {
            return value < MinValue ? MinValue : value;
        }

        private void ShowValue()
        {
            Text = Value.ToString("c", CultureInfo.InvariantCulture);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            TimeSpan typed;
            if (TimeSpan.TryParse(Text, CultureInfo.InvariantCulture, out typed))
                Value = typed;
            ShowValue();
        }
    }
}
