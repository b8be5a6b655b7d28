// Written from its caller in 043 (a staged unit's name). An installed intrusion panel plug-in, found by 042's loader.
using System.Windows.Media;
using Lantedor.IntrusionDetection.Ddk.Loader;

namespace Lantedor.IntrusionDetection.UnitExtensions
{
    /// <summary>An intrusion panel plug-in installed on this machine.</summary>
    public class IntrusionExtension
    {
        public IntrusionExtension(ExtensionDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        protected ExtensionDescriptor Descriptor { get; private set; }

        public ImageSource Icon
        {
            get { return Descriptor.Icon; }
        }

        /// <summary>The name of a new unit: the plug-in's name and the connection its settings describe.</summary>
        public string GenerateUnitName(Lantedor.Sdk.Intrusion.AddIntrusionUnitInfo unitInfo)
        {
            return Descriptor.GenerateUnitName(unitInfo.Settings);
        }
    }
}
