// Written from its callers in 054: the keyboard a CCTV keyboard protocol drives (CctvExternalKeyboard sets and reads
// the keyboard's numbers and hands it the data read from the port; the options page connects a protocol to it).
namespace Lantedor.Synergis.Common.Interfaces.Joystick
{
    /// <summary>A CCTV keyboard as its protocol sees it: the numbers the operator keyed in, and the data the port gives.</summary>
    public interface ICctvKeyboard
    {
        /// <summary>Sets the keyboard's address on its line.</summary>
        int Address { set; }

        int ApplicationNumber { get; set; }

        int CameraNumber { get; set; }

        bool KeyboardInPlaybackMode { get; set; }

        int MonitorNumber { get; set; }

        int NumberOfTiles { get; set; }

        int TileNumber { get; set; }

        /// <summary>Takes the first dataSize bytes read from the keyboard.</summary>
        void OnReceiveFromKeyboard(byte[] data, uint dataSize);
    }
}
