// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class EncryptionStartedEventArgs : System.EventArgs
    {
        /// <summary>The file's place in the list handed to the video service.</summary>
        public int Index { get; set; }

        public string FilePath { get; set; }
    }
}
