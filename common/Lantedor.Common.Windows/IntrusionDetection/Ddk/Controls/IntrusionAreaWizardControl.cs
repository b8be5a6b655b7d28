// Written from its callers in 042 (the kit builds a panel plug-in's area wizard control as a settings control) and
// 043 (the add-area wizard's page listens to its changes).
using System;
using System.Windows.Controls;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>Base of a panel plug-in's page of the add-intrusion-area wizard: the area's settings XML it edits.</summary>
    public class IntrusionAreaWizardControl : UserControl, IXSettingsControl
    {
        public virtual XElement Settings { get; set; }

        public virtual bool IsValid
        {
            get { return true; }
        }

        public event EventHandler Modified;

        /// <summary>Tells the wizard that the user changed a setting.</summary>
        protected void OnModified()
        {
            Modified?.Invoke(this, EventArgs.Empty);
        }
    }
}
