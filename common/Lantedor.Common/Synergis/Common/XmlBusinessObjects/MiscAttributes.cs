// Written from its callers (039's unit swappers): the extension type numbers of the access-control unit
// extensions and the sub types of their units. The smart controller's number is the one 037 and 039's door
// content read units by (8); the other numbers are not in the checkout: members only, the compiler's values,
// which the code only compares with each other.
namespace Lantedor.Synergis.Common.XmlBusinessObjects
{
    public static class MiscAttributes
    {
        /// <summary>The extension type numbers units are enrolled under.</summary>
        public enum ExtensionTypes : byte
        {
            SMCExtension = 8,
            WiegandExtension,
        }

        /// <summary>The kinds of unit of the Wiegand (VertX) extension.</summary>
        public enum WiegandExtensionSubType : byte
        {
            V1000,
            EH400,
        }

        /// <summary>The kinds of unit of the access-control extensions, as the VertX to smart controller swap reads them (a V1000 the same number as above).</summary>
        public enum ACExtensionSubType : byte
        {
            V1000,
        }
    }
}
