// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>
    /// Members take the values 0 to 10 in declaration order; inserting or reordering members
    /// changes their numbers.
    /// </summary>
    public enum PlaybackSourceType
    {
        Archiver,
        ArchiverIn,
        ArchiverOut,
        Auxiliary,
        Camera,
        Database,
        Federation,
        FederationOut,
        Primary,
        Redirector,
        SecondaryArchiver,
    }
}
