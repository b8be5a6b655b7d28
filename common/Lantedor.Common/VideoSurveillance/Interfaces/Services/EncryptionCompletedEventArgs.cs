// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class EncryptionCompletedEventArgs : System.EventArgs
    {
        /// <summary>How the file's encryption ended.</summary>
        public VideoEncryptionStatus Status { get; set; }
    }
}
