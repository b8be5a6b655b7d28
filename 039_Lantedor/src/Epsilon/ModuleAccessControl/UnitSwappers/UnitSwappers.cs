using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects;

using Lantedor.Synergis;
using Lantedor.Synergis.Common;


namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers
{
    /// <summary>
    /// A utility class for swapping units.
    /// </summary>
    public static class UnitSwappers
    {
        /// <summary>
        /// Gets the unit swapper given the extension type.
        /// </summary>
        /// <param name="extensionType">The extension type.</param>
        /// <param name="sourceExtensionSubType">The source extension sub type.</param>
        /// <param name="destExtensionSubType">The dest extension sub type.</param>
        /// <returns>The unit swapper.</returns>
        public static IAccessControlUnitSwapper GetUnitSwapper(int extensionType, byte sourceExtensionSubType, byte destExtensionSubType)
        {
            switch (extensionType)
            {
                case (byte)MiscAttributes.ExtensionTypes.WiegandExtension:
                    {
                        //if the destination unit is an edge unit and the source unit is a VertX, use the special swapper
                        if(sourceExtensionSubType == (byte)MiscAttributes.WiegandExtensionSubType.V1000 &&
                            destExtensionSubType == (byte)MiscAttributes.WiegandExtensionSubType.EH400)
                        {
                            return new VertXEdgeToEH400UnitSwapper();
                        }
                        return new VertXUnitSwapper();
                    }
                case (byte)MiscAttributes.ExtensionTypes.SMCExtension:
                    {
                        return new SmcUnitSwapper();
                    }
            }
            // Any unknown extension type returns null, which the caller reports as an unsupported
            // extension.
            return null;
        }

    }

}
