// Written from its callers in 054 (the restore wizard's protection end): picks an end time, never, relative to
// now (in days) or at a date.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Dialogs
{
    public class EndTimeSelectorCtrl : UserControl
    {
        /// <summary>
        /// All three properties bind two-way by default, so a binding sends the user's choice back
        /// to its source without Mode=TwoWay. The defaults are Relative, 0 and DateTime.MinValue.
        /// </summary>
        public static readonly DependencyProperty SelectedEndTimeTypeProperty =
            DependencyProperty.Register(nameof(SelectedEndTimeType), typeof(EndTimeType), typeof(EndTimeSelectorCtrl), new FrameworkPropertyMetadata(EndTimeType.Relative, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty RelativeEndTimeProperty =
            DependencyProperty.Register(nameof(RelativeEndTime), typeof(int), typeof(EndTimeSelectorCtrl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty AbsoluteEndTimeProperty =
            DependencyProperty.Register(nameof(AbsoluteEndTime), typeof(DateTime), typeof(EndTimeSelectorCtrl), new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>How the end time is given.</summary>
        public enum EndTimeType
        {
            /// <summary>
            /// Members without explicit values number from 0 in declaration order: Forever is 0,
            /// Relative 1, Absolute 2 and so on. A stored or bound integer maps to a member by that
            /// order.
            /// </summary>
            Forever,
            Relative,
            Absolute,
            // Named by 054.
            AbsoluteTime,
            Infinite,
            NDays,
        }

        public EndTimeType SelectedEndTimeType
        {
            // WPF bindings set the dependency property directly rather than through this wrapper,
            // so logic added to these setters would be skipped.
            get { return (EndTimeType)GetValue(SelectedEndTimeTypeProperty); }
            set { SetValue(SelectedEndTimeTypeProperty, value); }
        }

        public int RelativeEndTime
        {
            get { return (int)GetValue(RelativeEndTimeProperty); }
            set { SetValue(RelativeEndTimeProperty, value); }
        }

        public DateTime AbsoluteEndTime
        {
            get { return (DateTime)GetValue(AbsoluteEndTimeProperty); }
            set { SetValue(AbsoluteEndTimeProperty, value); }
        }
    }
}
