// Written from its callers in 054 (the camera widget's quick browser dialog): the quick archive browser the dialog
// holds. Its plain form is the simple one's (camera, day and archive source kept, a pick reported); the archive
// queries and drawing are the video controls library's.
namespace Lantedor.VideoSurveillance.Windows.Controls.Archives
{
    public class QuickArchiveBrowser : SimpleQuickArchiveBrowser
    {
    }
}
