namespace Lantedor.Net.Streaming.Rtp
{
    /// <summary>The dynamic RTP payload types the platform's own streams are sent with.</summary>
    public enum PayloadType
    {
        /// <summary>Encryption keys of an encrypted stream.</summary>
        Key = 98
    }
}
