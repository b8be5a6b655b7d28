// Written from its callers in 040 (the layouts its reports print in; the names one layout has are aliases of one member).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The page layouts a report prints in.</summary>
    public enum PageLayout
    {
        Portrait = 0,
        Landscape,
        PageLayoutLandscape = Landscape,
        LandscapeA4MultiPage,
    }
}
