// Written from its callers in 049 (criteria initialized from the fields of a result row).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Common.Interfaces.Fields
{
    /// <summary>The fields of a report, used to give the members of a criteria their display text.</summary>
    public class FieldsCollection : Collection<IField>
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        /// <summary>Gives the field of this name a value (the fields of an event or a result row).</summary>
        public void SetValue(string name, object value)
        {
            m_values[name] = value;
        }

        /// <summary>The value of the field of this name converted to T; T's default when it has none or another type.</summary>
        public T GetValueOrDefault<T>(string name)
        {
            object value;
            if (!m_values.TryGetValue(name, out value) || value == null)
                return default(T);
            if (value is T)
                return (T)value;
            try
            {
                if (typeof(T) == typeof(Guid))
                    return (T)(object)new Guid(value.ToString());
                if (typeof(T).IsEnum)
                    return (T)Enum.ToObject(typeof(T), value is string ? Enum.Parse(typeof(T), (string)value) : value);
                return (T)System.Convert.ChangeType(value, typeof(T));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                return default(T);
            }
        }

        /// <summary>The value of the field with this name (null when it has none); set, it gives the field that value
        /// (039's and 054's event contents and builders read and write the fields' values by name).</summary>
        public object this[string name]
        {
            get
            {
                object value;
                return m_values.TryGetValue(name, out value) ? value : null;
            }
            set { SetValue(name, value); }
        }

        /// <summary>The field with this name, or null.</summary>
        public IField GetField(string name)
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

        /// <summary>True when the field of this name has a value (054's content builders).</summary>
        public bool Contains(string name)
        {
            return m_values.ContainsKey(name);
        }

        /// <summary>Gives the field of this name a value (054's content builders).</summary>
        public void Add(string name, object value)
        {
            SetValue(name, value);
        }

        /// <summary>The value of the field of this name converted to T; the default given when it has none (054's video contents).</summary>
        public T GetValueOrDefault<T>(string name, T defaultValue)
        {
            return Contains(name) && m_values[name] != null ? GetValueOrDefault<T>(name) : defaultValue;
        }

        /// <summary>Moves the value of the field of one name to another name (054's event fields, standardized); nothing
        /// when the field has no value.</summary>
        public void Rename(string name, string newName)
        {
            object value;
            if (m_values.TryGetValue(name, out value))
            {
                m_values.Remove(name);
                m_values[newName] = value;
            }
        }
    }
}
