// Written from 039's callers (the unit enroller, the add-unit dialog, the unit wizard): the id (a Guid) of an
// access-control extension kind, and back. The ids the platform gives its extension kinds are not in the checkout:
// here a kind's id is made from its number (the number in the Guid's first bytes, the rest zero), so the two
// methods are each other's inverse, which is what the enroller and the dialog rely on.
using System;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public static class AccessControlExtensionGuids
    {
        public static Guid GetGuid(byte extensionType)
        {
            return extensionType == 0 ? Guid.Empty : new Guid(extensionType, 0, 0, new byte[8]);
        }

        /// <summary>The extension kind of that id; 0 (no extension) for an id that is no kind's.</summary>
        public static byte GetType(Guid extensionId)
        {
            byte[] bytes = extensionId.ToByteArray();
            for (int i = 1; i < bytes.Length; i++)
            {
                if (bytes[i] != 0)
                {
                    return 0;
                }
            }
            return bytes[0];
        }
    }
}
