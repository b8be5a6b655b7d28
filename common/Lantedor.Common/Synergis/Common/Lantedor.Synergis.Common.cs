using System;

namespace Lantedor.Synergis.Common
{
    /// <summary>Well-known entity ids of the platform.</summary>
    public static partial class Guids
    {
        /// <summary>The service account the platform's own roles and agents act as.</summary>
        public static readonly Guid Service = new Guid("00000000-0000-0000-0000-000000000003");

        /// <summary>The built-in administrator user.</summary>
        public static readonly Guid Administrator = new Guid("00000000-0000-0000-0000-000000000002");

        /// <summary>The built-in schedule that covers all times.</summary>
        public static readonly Guid AlwaysSchedule = new Guid("00000000-0000-0000-0000-000000000006");
    }
}
