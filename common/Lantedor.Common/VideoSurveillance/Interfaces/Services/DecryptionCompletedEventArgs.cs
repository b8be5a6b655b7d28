// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class DecryptionCompletedEventArgs : System.EventArgs
    {
        /// <summary>How the file's decryption ended.</summary>
        public VideoEncryptionStatus Status { get; set; }
    }
}
