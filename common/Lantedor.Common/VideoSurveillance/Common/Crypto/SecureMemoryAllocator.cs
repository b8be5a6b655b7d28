// Written from its callers in 051: how a certificate source keeps the private keys it loads.
namespace Lantedor.VideoSurveillance.Common.Crypto
{
    public class SecureMemoryAllocator
    {
        /// <summary>Keys are kept as the framework keeps them, with no memory of their own.</summary>
        public static readonly SecureMemoryAllocator None = new SecureMemoryAllocator();
    }
}
