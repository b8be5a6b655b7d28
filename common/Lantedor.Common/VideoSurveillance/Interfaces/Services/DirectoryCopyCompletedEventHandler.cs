// Written from its callers in 054 (the export dialog's presenter passes the copy's events on).
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public delegate void DirectoryCopyCompletedEventHandler(object sender, DirectoryCopyCompletedEventArgs e);
}
