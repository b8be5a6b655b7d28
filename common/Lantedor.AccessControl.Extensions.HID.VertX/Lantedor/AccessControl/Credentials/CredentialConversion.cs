using System;

namespace Lantedor.AccessControl.Credentials
{
    /// <summary>Converts credential data between the platform's form and the VertX unit's.</summary>
    public static class CredentialConversion
    {
        /// <summary>
        /// The platform keeps Wiegand bits least significant byte first; the unit wants them most
        /// significant first, in as many bytes as the bit length takes.
        /// </summary>
        public static byte[] SwitchBytesSynergisToVertX(byte[] rawData, int bitLength)
        {
            var count = Math.Min(rawData.Length, (bitLength + 7) / 8);
            var result = new byte[count];
            for (int i = 0; i < count; i++)
                result[i] = rawData[count - 1 - i];
            return result;
        }
    }
}
