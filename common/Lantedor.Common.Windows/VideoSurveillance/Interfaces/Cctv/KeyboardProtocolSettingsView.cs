// Written from its callers in 054 (the CCTV keyboard options page shows it and follows its Modified event).
using System;
using System.Windows.Controls;

namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
    /// <summary>The view of a keyboard protocol's settings; it tells when the user changed them.</summary>
    public class KeyboardProtocolSettingsView : UserControl
    {
        public event EventHandler<EventArgs> Modified;

        protected void OnModified()
        {
            Modified?.Invoke(this, EventArgs.Empty);
        }
    }
}
