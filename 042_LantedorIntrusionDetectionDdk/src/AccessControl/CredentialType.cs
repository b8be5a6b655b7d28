using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the different types of credential.
    /// </summary>
    public enum CredentialType
    {
        /// <summary>
        /// Represents the unknown type of credential.
        /// </summary>
        [EnumerationConverter(Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.None)]
        None,

        /// <summary>
        /// This credential has the format of a pincode.
        /// </summary>
        [EnumerationConverter(Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.Keypad)]
        Keypad,

        /// <summary>
        /// This credential has the format of a raw wiegand code.
        /// </summary>
        [EnumerationConverter(Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.UndecodedWiegand)]
        UndecodedWiegand,

        /// <summary>
        /// This credential has the format of a license plate.
        /// </summary>
        [EnumerationConverter(Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.LicensePlate)]
        LicensePlate,
    }
}
