using Lantedor.AccessControl.Credentials;

namespace Lantedor.Sentinel.Credentials
{
    /// <summary>A Wiegand credential the unit could not decode: its raw bits.</summary>
    public class TUndecodedWiegand : ICredential
    {
        public TUndecodedWiegand(byte[] rawData, uint bitLength)
        {
            RawData = rawData;
            BitLength = bitLength;
        }

        public byte[] RawData { get; private set; }

        public uint BitLength { get; private set; }

        /// <summary>The bit count and the raw bytes in hexadecimal ("26:0A1B2C3D").</summary>
        public string UniqueID => BitLength + ":" + System.BitConverter.ToString(RawData ?? new byte[0]).Replace("-", string.Empty);
    }
}
