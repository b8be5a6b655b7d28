// Written from its caller in 054 (the event extender builds the snapshot field of events as the video reports do):
// the base of the video module's reports, a Directory report whose fields it builds as the platform's reports do.
namespace Lantedor.Synergis.Reporting.Video.Reports
{
    public abstract class VideoReport : ProxyReport
    {
    }
}
