// The media engine's kinds of playback sources (moved from the engine's stand-in with PlaybackSourceSelection).
namespace Lantedor.Media
{
    /// <summary>The kinds of playback sources (the names 054 gives them; their order is the stand-in's).</summary>
    public enum PlaybackSourceType
    {
        Primary,
        Camera,
        Archiver,
        ArchiverIn,
        ArchiverOut,
        SecondaryArchiver,
        Auxiliary,
        Redirector,
        Federation,
        FederationOut,
        Database,
    }
}
