// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Reporting.Video
{
    public class G64xAuditMetadata
    {
    }
}
