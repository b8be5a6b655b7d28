// Written from its users in 054's XAML (the motion thresholds: a value edited with a slider or typed).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lantedor.Windows.Controls
{
    /// <summary>A value edited with a slider, or typed in the box beside it.</summary>
    public class SliderTextbox : DockPanel
    {
        /// <summary>
        /// Two-way by default, so a binding on Value is updated when the slider moves or text is
        /// accepted; every change of Value rewrites the box through ShowValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SliderTextbox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((SliderTextbox)d).ShowValue()));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(SliderTextbox), new PropertyMetadata(0.0));

        /// <summary>
        /// The range defaults to 0 to 100 and is passed to the slider by the bindings made in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(SliderTextbox), new PropertyMetadata(100.0));

        private readonly Slider m_slider = new Slider();
        private readonly TextBox m_text = new TextBox { MinWidth = 40 };

        public SliderTextbox()
        {
            // DockPanel lays children out in the order added, and its last child fills what is
            // left, so the box is docked right first and the slider, added last, takes the
            // remaining width.
            SetDock(m_text, Dock.Right);
            Children.Add(m_text);
            Children.Add(m_slider);
            m_slider.SetBinding(RangeBase.MinimumProperty, new System.Windows.Data.Binding("Minimum") { Source = this });
            m_slider.SetBinding(RangeBase.MaximumProperty, new System.Windows.Data.Binding("Maximum") { Source = this });
            // Two-way, so dragging the slider sets Value, whose change callback then updates the
            // box.
            m_slider.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding("Value") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            // Typed text is read only when the box loses focus, not on each keystroke.
            m_text.LostFocus += (sender, e) => ReadText();
            // The change callback does not run for the default value, so the box is filled once
            // here.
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

        private void ShowValue()
        {
            m_text.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>A number typed in the box becomes the value, kept within the range; anything else is put back.</summary>
        private void ReadText()
        {
            double typed;
            // Parsed with the current culture, as ShowValue writes it. The value is clamped to the
            // range: typing 150 with range 0 to 100 gives Math.Min(100, 150) = 100, then
            // Math.Max(0, 100) = 100. If Minimum exceeds Maximum, the result is Minimum.
            if (double.TryParse(m_text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
                Value = Math.Max(Minimum, Math.Min(Maximum, typed));
            // Runs even after a successful parse. If clamping leaves Value unchanged (say it was
            // already 100 and 150 was typed), no change callback fires, and this call is what
            // replaces the typed text. Unparsable text is also put back to the current value here.
            ShowValue();
        }
    }
}
