using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the state of a cardholder.
    /// </summary>
    public enum CardholderState
    {
        /// <summary>
        /// Access of the credentials using PIN codes or access rights.
        /// </summary>
        [EnumerationConverter(AccessStatus.Active)]
        Active = 0,

        /// <summary>
        /// No access using PIN codes or access rights.
        /// </summary>
        [EnumerationConverter(AccessStatus.Inactive)]
        Inactive,

        /// <summary>
        /// No access using PIN code or access rights.
        /// </summary>
        [EnumerationConverter(AccessStatus.Expired)]
        Expired,

        /// <summary>
        /// No access using PIN code or access rights.
        /// </summary>
        [EnumerationConverter(AccessStatus.Lost)]
        Lost,

        /// <summary>
        /// No access using PIN code or access rights.
        /// </summary>
        [EnumerationConverter(AccessStatus.Stolen)]
        Stolen,
    }
}
