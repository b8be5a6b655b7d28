// Written from its subclasses in 054 (the snapshot, export and archive transfer notifications).
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A notification that slides in over the workspace and goes away after its lifetime.</summary>
    public class SlidingNotificationBase : UserControl
    {
        /// <summary>Gets how long the notification is shown, in milliseconds (0: until it is closed).</summary>
        public virtual double Lifetime => 0;

        /// <summary>Raised when the notification is closed before its lifetime ends, so that its host removes it.</summary>
        public event System.EventHandler Killed;

        /// <summary>Closes the notification now: hides it and tells its host.</summary>
        public void Kill()
        {
            Visibility = System.Windows.Visibility.Collapsed;
            Killed?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
