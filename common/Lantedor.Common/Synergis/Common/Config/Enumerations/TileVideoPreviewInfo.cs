// Written from its callers in 054 (the tile video preview builder): an alarm's video preview settings.
namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public class TileVideoPreviewInfo
    {
        public PreviewSourceVideoMode PreviewSource { get; set; }
    }
}
