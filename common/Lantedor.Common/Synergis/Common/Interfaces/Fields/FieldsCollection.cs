// Written from its callers in 049 (criteria initialized from the fields of a result row).
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Common.Interfaces.Fields
{
    /// <summary>The fields of a report, used to give the members of a criteria their display text.</summary>
    public class FieldsCollection : Collection<IField>
    {
        /// <summary>The field with this name, or null.</summary>
        public IField this[string name]
        {
            get
            {
                foreach (IField field in this)
                {
                    if (field.Name == name)
                    {
                        return field;
                    }
                }

                return null;
            }
        }
    }
}
