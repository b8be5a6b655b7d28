// Written from its users in 054's XAML (schedule frequencies and other counts, bound to Value).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A number typed or stepped up and down with its two buttons, kept within its range.</summary>
    public class NumericUpDown : DockPanel
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericUpDown)d).ShowValue(), (d, v) => ((NumericUpDown)d).Clamp((double)v)));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue));

        private readonly TextBox m_text = new TextBox { MinWidth = 40 };

        public NumericUpDown()
        {
            var up = new Button { Content = "+" };
            var down = new Button { Content = "-" };
            up.Click += (sender, e) => Value += 1;
            down.Click += (sender, e) => Value -= 1;
            SetDock(up, Dock.Right);
            SetDock(down, Dock.Right);
            Children.Add(up);
            Children.Add(down);
            Children.Add(m_text);
            m_text.LostFocus += (sender, e) => ReadText();
            ShowValue();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private object Clamp(double value)
        {
            return Math.Max(Minimum, Math.Min(Maximum, value));
        }

        private void ShowValue()
        {
            m_text.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        private void ReadText()
        {
            double typed;
            if (double.TryParse(m_text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
                Value = typed;
            ShowValue();
        }
    }
}
