// The module's video export service, which the checkout names and does not hold: written from its callers.
// So far the member its callers name on the class itself: an export state's text. The texts of the export
// states are not in the checkout (no resource id names them): the state's own name is shown.
using Lantedor.Synergis.Common.Interfaces.Export;

namespace Lantedor.Epsilon.ModuleVideo.Services
{
    public class VideoExportService
    {
        public static string GetVideoExportStateString(VideoExportState state)
        {
            return state.ToString();
        }
    }
}
