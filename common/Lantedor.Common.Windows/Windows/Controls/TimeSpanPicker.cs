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

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(TimeSpan), typeof(TimeSpanPicker), new PropertyMetadata(TimeSpan.MaxValue));

        private bool m_showDays = true;
        private bool m_showHours = true;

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

        /// <summary>The longest duration (043's arming delay stays under an hour).</summary>
        public TimeSpan MaxValue
        {
            get { return (TimeSpan)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>Whether the duration is shown with its days; without, its hours count on past 24.</summary>
        public bool ShowDays
        {
            get { return m_showDays; }
            set { m_showDays = value; ShowValue(); }
        }

        /// <summary>Whether the duration is shown with its hours; without, it is typed and shown as minutes:seconds.</summary>
        public bool ShowHours
        {
            get { return m_showHours; }
            set { m_showHours = value; ShowValue(); }
        }

        private object Clamp(TimeSpan value)
        {
            return value < MinValue ? MinValue : value > MaxValue ? MaxValue : value;
        }

        private void ShowValue()
        {
            TimeSpan value = Value;
            Text = !m_showHours ? string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", (int)value.TotalMinutes, value.Seconds)
                : !m_showDays ? string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", (int)value.TotalHours, value.Minutes, value.Seconds)
                : value.ToString("c", CultureInfo.InvariantCulture);
            if (!m_showSeconds)
                Text = Text.Substring(0, Text.LastIndexOf(':'));
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            TimeSpan typed;
            // Without hours, "mm:ss" is minutes and seconds, not hours and minutes.
            if (TimeSpan.TryParse(m_showHours ? Text : "00:" + Text, CultureInfo.InvariantCulture, out typed))
                Value = typed;
            ShowValue();
        }

        private bool m_showMinutes = true;
        private bool m_showSeconds = true;

        /// <summary>Whether the duration is shown with its minutes (054's protect video action sets it with the maximum); the
        /// forms this picker shows all hold the minutes, so it keeps the setting only.</summary>
        public bool ShowMinutes
        {
            get { return m_showMinutes; }
            set { m_showMinutes = value; ShowValue(); }
        }

        /// <summary>Whether the duration is shown with its seconds; without, it is typed and shown to the minute.</summary>
        public bool ShowSeconds
        {
            get { return m_showSeconds; }
            set { m_showSeconds = value; ShowValue(); }
        }
    }
}
