// Written from its callers in 054 (a snapshot's audit metadata): what the audit metadata holds.
namespace Lantedor.Synergis.Common.Interfaces.Reporting.Video
{
    public enum MetadataType
    {
        /// <summary>The standard audit data with the cameras' locations.</summary>
        StandardGeolocation,
    }
}
