using System;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>Base of a panel plug-in's unit property page; the kit creates it with the culture to show.</summary>
    public class IntrusionUnitControl : UserControl
    {
        // What 043's unit property page reads and writes: the unit's extension XML, checked before it is saved.
        /// <summary>The unit's settings as the control edits them.</summary>
        public virtual XElement State { get; set; }

        /// <summary>Whether the settings may be saved.</summary>
        public virtual bool IsValid
        {
            get { return true; }
        }

        /// <summary>Raised when the user changes a setting.</summary>
        public event EventHandler Modified;

        protected void OnModified()
        {
            Modified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised when the user launches one of the panel's custom actions; 043's unit page sends it to the panel.</summary>
        public event EventHandler<CustomActionEventArgs> CustomActionLaunched;

        /// <summary>Launches the custom action the payload configures.</summary>
        protected void OnCustomActionLaunched(XElement actionPayload)
        {
            CustomActionLaunched?.Invoke(this, new CustomActionEventArgs(actionPayload));
        }
    }
}
