// Written from its caller in 043 (a staged unit's name): the same plug-ins as IntrusionExtensionLoader's.
using System;

namespace Lantedor.IntrusionDetection.UnitExtensions
{
    /// <summary>Finds an installed intrusion panel plug-in by extension id, for the names it makes.</summary>
    public static class SdkExtensionLoader
    {
        public static IntrusionExtension FindExtension(Guid extensionId)
        {
            return IntrusionExtensionLoader.FindExtension(extensionId);
        }
    }
}
