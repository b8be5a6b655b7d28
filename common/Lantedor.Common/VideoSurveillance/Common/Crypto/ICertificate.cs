// Written from its callers in 051: a certificate found in a store.
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.VideoSurveillance.Common.Crypto
{
    public interface ICertificate
    {
        X509Certificate2 RealCertificate { get; }
    }
}
