// Written from its callers in 051: how an SRTP operation ended.
namespace Lantedor.Security.Cryptography.SRTP
{
    public enum SrtpResultCode
    {
        Ok,
        NoKey,
        BadPacket,
    }
}
