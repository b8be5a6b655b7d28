// Written from its callers in 049 (ConfigurationPage's role navigation item).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.RoleManagement
{
    /// <summary>The role types the client knows: every type declared in <see cref="RoleGuids"/>.</summary>
    public static class RolesProvider
    {
        private static readonly ReadOnlyCollection<Guid> s_roles = new ReadOnlyCollection<Guid>(
            typeof(RoleGuids).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.FieldType == typeof(Guid))
                .Select(field => (Guid)field.GetValue(null))
                .Distinct()
                .ToList());

        /// <summary>Gets the role types, by Guid.</summary>
        public static IList<Guid> Roles
        {
            get { return s_roles; }
        }
    }
}
