// Written from its callers in 054 (the tile video preview builder): how an alarm's video shows when the alarm comes
// in; the builder shows its preview viewer for the two preview modes.
namespace Lantedor.Synergis.Common.Config.Enumerations
{
    public enum AlarmVideoMode
    {
        LivePreview,
        RecordedPreview,
    }
}
