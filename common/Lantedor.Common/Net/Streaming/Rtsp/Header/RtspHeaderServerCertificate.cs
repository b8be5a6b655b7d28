namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>X-ServerCertificate: the certificate (base 64) of the server a client is sent to.</summary>
    public class RtspHeaderServerCertificate : RtspHeaderField
    {
        public const string HeaderName = "X-ServerCertificate";

        public RtspHeaderServerCertificate(string certificate)
            : base(HeaderName, certificate)
        {
        }
    }
}
