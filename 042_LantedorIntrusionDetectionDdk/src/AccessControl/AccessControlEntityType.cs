using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the entity type for Access Control.
    /// </summary>
    public enum AccessControlEntityType
    {
        /// <summary>
        /// Represents no entity type.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Enumerations.EntityType.None)]
        None = 0,

        /// <summary>
        /// Represents a user group.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Enumerations.EntityType.UserGroup)]
        UserGroup = 1,

        /// <summary>
        /// Represents a user.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Enumerations.EntityType.User)]
        User = 2,

        /// <summary>
        /// Represents a cardholder.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Enumerations.EntityType.Cardholder)]
        Cardholder = 7,

        /// <summary>
        /// Represents a cardholder group.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Enumerations.EntityType.CardholderGroup)]
        CardholderGroup = 8,

        /// <summary>
        /// Represents a credential.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Enumerations.EntityType.Credential)]
        Credential = 9,

        /// <summary>
        /// Represents any other entity of the system, which the access-control side leaves out.
        /// </summary>
        [EnumerationConverter(Lantedor.Synergis.Common.Enumerations.EntityType.System)]
        System
    }
}
