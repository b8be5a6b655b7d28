// Written from its caller in 043 (IntrusionUnitPropertyPage hands a plug-in the capability its own check box shows).
using System.Windows.Data;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>A capability of the panel's configuration page, with the bindings of its value and of its being enabled.</summary>
    public class Capability
    {
        public Capability(CapabilityType type)
        {
            Type = type;
        }

        public CapabilityType Type { get; private set; }

        public Binding ValueBinding { get; set; }

        public Binding IsEnabledBinding { get; set; }
    }
}
