using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// Marks a contextual action or a task item as reserved to administrators. Written from its callers in 049
    /// (RestrictedCommonTaskContextualAction, ConfigurationPage's custom items).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class AccessReservedToAdminAttribute : Attribute
    {
        /// <summary>Reserved to administrators, and to partition administrators when <paramref name="accessAllowedToPartitionAdmin"/> is true.</summary>
        public AccessReservedToAdminAttribute(bool accessAllowedToPartitionAdmin)
        {
            AccessAllowedToPartitionAdmin = accessAllowedToPartitionAdmin;
        }

        /// <summary>Reserved to administrators only.</summary>
        public AccessReservedToAdminAttribute() : this(false)
        {
        }

        /// <summary>Gets whether partition administrators have access too.</summary>
        public bool AccessAllowedToPartitionAdmin { get; private set; }
    }
}
