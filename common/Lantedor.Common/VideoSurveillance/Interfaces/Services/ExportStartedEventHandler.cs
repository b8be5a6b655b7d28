// Written from its callers in 054 (the export dialog's presenter passes the export service's started event on).
namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public delegate void ExportStartedEventHandler(object sender, VideoExportStartedEventArgs e);
}
