// Written from its callers in 039 (the door's map notification): shows a notification's panel while the pointer is on
// it, and hides it a while after the pointer leaves.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Lantedor.Platform.Maps.Monitoring.Controls
{
    public sealed class NotificationControlAnimater
    {
        private readonly FrameworkElement m_control;
        private readonly DispatcherTimer m_hideTimer;

        /// <param name="control">The panel shown and hidden.</param>
        /// <param name="hideDelay">How long the panel stays once the pointer left; two seconds when not given (a value of
        /// our choosing: the product's is not known).</param>
        public NotificationControlAnimater(FrameworkElement control, TimeSpan? hideDelay = null)
        {
            m_control = control;
            m_hideTimer = new DispatcherTimer { Interval = hideDelay ?? TimeSpan.FromSeconds(2) };
            m_hideTimer.Tick += (sender, e) =>
            {
                m_hideTimer.Stop();
                m_control.Visibility = Visibility.Collapsed;
            };
        }

        /// <summary>Shows the panel (again), cancelling a pending hide.</summary>
        public void DisplayControl()
        {
            m_hideTimer.Stop();
            m_control.Visibility = Visibility.Visible;
        }

        /// <summary>Hides the panel once the delay has passed, unless it is shown again before.</summary>
        public void StartTimer()
        {
            m_hideTimer.Stop();
            m_hideTimer.Start();
        }
    }
}
