using System.Runtime.Serialization;

namespace Lantedor.ParkingManagement.PbpSync
{
    /// <summary>
    /// Outcome of a single permit check. Only HitValid confirms payment; every other value means
    /// either the hit was not valid or no answer could be obtained.
    /// </summary>
    [DataContract]
    public enum LastChanceLookupResult
    {
        /// <summary>
        /// Hit was successfully matched at our payment partner.
        /// </summary>
        [EnumMember]
        HitValid,

        /// <summary>
        /// Hit was not valid.
        /// </summary>
        [EnumMember]
        HitInvalid,

        /// <summary>
        /// There was a error returned from our payment partner.
        /// </summary>
        [EnumMember]
        PayProviderError,

        /// <summary>
        /// Request to PBPSync timed out.
        /// </summary>
        [EnumMember]
        RequestTimeout,

        /// <summary>
        /// Pay provider call cause an unexpected exception.
        /// </summary>
        [EnumMember]
        UnexpectedError,

        /// <summary>
        /// No permit configured (no prefix number configured).
        /// </summary>
        [EnumMember]
        PermitNotConfigured,

        /// <summary>
        /// Permit not found in PBPSync Database.
        /// </summary>
        [EnumMember]
        PermitNotFoundError,

        /// <summary>
        /// The service or the TCP connection is not ready manage a request the parking zone or the matcher might be disabled.
        /// The parking zone must be set to Manual Mode so that no occupancy is created. An occupancy might influence
        /// the Last Chance lookup; we don't want query for a PBP Sync lookup if a hit is an entrance.
        /// </summary>
        [EnumMember]
        MatcherNotReady
    }
}
