// Written from its callers in 039 and 054 (the system status providers add the columns of their own states).
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Platform.Reporting.SystemStatus.Data
{
    /// <summary>The columns the system status page can show beside the common ones, one per name.</summary>
    public static class SystemStatusFieldStore
    {
        private static readonly List<Field> s_fields = new List<Field>();

        public static IList<Field> Fields
        {
            get { lock (s_fields) return s_fields.ToList(); }
        }

        /// <summary>Adds the column, or replaces the one of the same name.</summary>
        public static void AddField(Field field)
        {
            lock (s_fields)
            {
                s_fields.RemoveAll(f => f.Name == field.Name);
                s_fields.Add(field);
            }
        }
    }
}
