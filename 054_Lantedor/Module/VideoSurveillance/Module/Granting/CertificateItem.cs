// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Granting
{
    public class CertificateItem
    {
    }
}
