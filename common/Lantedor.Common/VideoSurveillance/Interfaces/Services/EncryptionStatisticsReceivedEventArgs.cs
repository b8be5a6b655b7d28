// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public class EncryptionStatisticsReceivedEventArgs : System.EventArgs
    {
        /// <summary>How far the current file is, from 0 to 100.</summary>
        public double EncryptionPercentComplete { get; set; }
    }
}
