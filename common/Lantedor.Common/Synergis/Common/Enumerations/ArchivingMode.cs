// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ArchivingMode
    {
        ActivatedNoVideoAnalytics,
        ActivatedVideoAnalytics,
        Disabled,
        Manual,
        VideoAnalyticsOnly,
    }
}
