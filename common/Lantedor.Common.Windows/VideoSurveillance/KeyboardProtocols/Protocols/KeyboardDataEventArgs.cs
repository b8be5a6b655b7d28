// Written from its callers in 054 (CctvExternalKeyboard raises it, CctvKeyboardService traces it).
using System;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>Data of a keyboard that its protocol did not understand, or sends to it.</summary>
    public class KeyboardDataEventArgs : EventArgs
    {
        public KeyboardDataEventArgs(byte[] data, uint dataSize)
        {
            Data = data;
            DataSize = dataSize;
        }

        public byte[] Data { get; }

        /// <summary>The number of bytes of Data that count.</summary>
        public uint DataSize { get; }
    }
}
