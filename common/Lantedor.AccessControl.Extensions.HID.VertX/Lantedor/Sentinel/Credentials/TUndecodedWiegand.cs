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
    }
}
