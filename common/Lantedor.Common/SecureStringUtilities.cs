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

        /// <summary>The text as a read-only secure string (039's unit swap gives a unit the other's password); null for null.</summary>
        public static SecureString ToSecureString(this string value)
        {
            if (value == null)
                return null;
            var secure = new SecureString();
            foreach (char c in value)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }
}
