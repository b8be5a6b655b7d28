// Written from its callers in 042 (plug-in controls built by the kit) and 043 (staging, enrolment and wizard pages).
using System;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Interfaces
{
    /// <summary>A plug-in control that edits a piece of a panel's settings XML.</summary>
    public interface IXSettingsControl
    {
        /// <summary>The settings the control shows and edits.</summary>
        XElement Settings { get; set; }

        /// <summary>False while what the user typed cannot be saved.</summary>
        bool IsValid { get; }

        /// <summary>Raised when the user changes a setting.</summary>
        event EventHandler Modified;
    }
}
