// Written from its subclasses in 054 (the snapshot, export and archive transfer notifications).
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A notification that slides in over the workspace and goes away after its lifetime.</summary>
    public class SlidingNotificationBase : UserControl
    {
        /// <summary>Gets how long the notification is shown, in milliseconds (0: until it is closed).</summary>
        public virtual double Lifetime => 0;
    }
}
