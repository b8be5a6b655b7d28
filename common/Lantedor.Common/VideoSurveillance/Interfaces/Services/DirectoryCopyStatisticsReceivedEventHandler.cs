// Written from its callers in 054 (the export dialog's presenter passes the copy's progress on).
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public delegate void DirectoryCopyStatisticsReceivedEventHandler(object sender, DirectoryCopyStatisticsReceivedEventArgs e);
}
