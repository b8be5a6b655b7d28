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

        /// <summary>A credential whose bits are set afterwards (039's automatic credential entry, one per format that decodes them).</summary>
        public TUndecodedWiegand()
            : this(new byte[0], 0)
        {
        }

        /// <summary>A credential of the format the user or the system settled on (039's card format selector), with the bits read, if any.</summary>
        public TUndecodedWiegand(CardFormatDefinition format, byte[] rawData = null)
            : this(rawData ?? new byte[0], (uint)format.Length)
        {
            FormatType = format.FormatID;
        }

        public byte[] RawData { get; private set; }

        public uint BitLength { get; private set; }

        /// <summary>The card format the bits were decoded with; empty while none is known.</summary>
        public System.Guid FormatType { get; set; }

        /// <summary>The card's bits, the first one first (the raw bytes' most significant bit first); setting it sets the raw bytes and length.</summary>
        public System.Collections.BitArray BitField
        {
            get
            {
                var bits = new System.Collections.BitArray((int)BitLength);
                for (int i = 0; i < BitLength && i / 8 < RawData.Length; i++)
                    bits[i] = (RawData[i / 8] & (0x80 >> (i % 8))) != 0;
                return bits;
            }
            set
            {
                var data = new byte[(value.Length + 7) / 8];
                for (int i = 0; i < value.Length; i++)
                    if (value[i])
                        data[i / 8] |= (byte)(0x80 >> (i % 8));
                RawData = data;
                BitLength = (uint)value.Length;
            }
        }

        /// <summary>The bit count and the raw bytes in hexadecimal ("26:0A1B2C3D").</summary>
        public string UniqueID => BitLength + ":" + System.BitConverter.ToString(RawData ?? new byte[0]).Replace("-", string.Empty);

        /// <summary>Raw Wiegand bits no format decoded yet (the automatic entry tries every format on them).</summary>
        public Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType => Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.UndecodedWiegand;
    }
}
