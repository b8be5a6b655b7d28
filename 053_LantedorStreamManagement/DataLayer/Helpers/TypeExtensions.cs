using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Lantedor.StreamManagement.DataLayer.Helpers
{
    public static class TypeExtensions
    {
        /// <summary>The bulk-copy column mapping of a data object type (see <see cref="DataMemberAttribute.GetColumnMapping(Type)"/>).</summary>
        public static IEnumerable<SqlBulkCopyColumnMapping> GetColumnMapping(this Type objectType)
        {
            return DataMemberAttribute.GetColumnMapping(objectType);
        }

        /// <summary>The type's full name with generic arguments written out, e.g. List&lt;System.Int32&gt;.</summary>
        public static string GetFriendlyTypeFullName(this Type type)
        {
            if (!type.IsGenericType)
                return type.FullName ?? type.Name;
            var name = type.GetGenericTypeDefinition().FullName ?? type.Name;
            name = name.Substring(0, name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetFriendlyTypeFullName)) + ">";
        }
    }
}
