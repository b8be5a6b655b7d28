// Written from its callers in 049 (criteria initialized from the fields of a result row).
using System;
using System.Collections.ObjectModel;
using System.Globalization;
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

        /// <summary>The value of the field with this name as a T (enums from their number, Guids from their text), or T's default.</summary>
        public T GetValueOrDefault<T>(string name)
        {
            object value = this[name]?.Value;
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                if (typeof(T) == typeof(Guid))
                {
                    return (T)(object)Guid.Parse(value.ToString());
                }
                if (typeof(T).IsEnum)
                {
                    return value is string ? (T)Enum.Parse(typeof(T), (string)value) : (T)Enum.ToObject(typeof(T), value);
                }
                return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is OverflowException)
            {
                return default(T);
            }
        }
    }
}
