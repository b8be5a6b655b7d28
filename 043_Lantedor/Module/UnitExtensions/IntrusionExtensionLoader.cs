// Written from its callers in 043: the plug-in of an extension id, among those 042's loader found.
using System;
using Lantedor.IntrusionDetection.Ddk.Services;

namespace Lantedor.IntrusionDetection.UnitExtensions
{
    /// <summary>Finds the installed intrusion panel plug-ins by extension id.</summary>
    public static class IntrusionExtensionLoader
    {
        /// <summary>The plug-in of the extension id, or null when none is installed.</summary>
        public static UnitExtensionInfo FindExtension(Guid extensionId)
        {
            try
            {
                return new UnitExtensionInfo(ExtensionDescriptorProvider.GetDescriptor(extensionId));
            }
            catch (Exception)
            {
                // The provider throws for an id no plug-in declares.
                return null;
            }
        }
    }
}
