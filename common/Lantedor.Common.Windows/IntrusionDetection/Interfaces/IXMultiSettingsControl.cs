// Written from its callers in 043 (the input and output dialogs edit the settings of one device or of several).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Interfaces
{
    /// <summary>A plug-in control that edits the settings XML of several devices at once, one element per device.</summary>
    public interface IXMultiSettingsControl
    {
        IList<XElement> Settings { get; set; }

        /// <summary>Raised when the user changes a setting.</summary>
        event EventHandler Modified;
    }
}
