using System;
using System.Runtime.InteropServices;
using System.Security;

// Written from its callers (040's unit merge method reads a unit's password to rate its strength).
namespace Lantedor
{
    public static class SecureStringUtilities
    {
        public static string ToUnsecureString(this SecureString value)
        {
            if (value == null)
                return null;
            IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(text);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(text);
            }
        }
    }
}
