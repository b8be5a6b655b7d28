// Written from their callers in 049 (report filter criteria: entities, enumerations, events).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Windows.Data.Criterias
{
    /// <summary>
    /// The value of a report filter, saved with the report's task (XML); it tells what it filters on through
    /// <see cref="GetSummary"/>.
    /// </summary>
    public abstract class Criteria
    {
        /// <summary>The title of the field the criteria was initialized from, or null.</summary>
        [XmlIgnore]
        public string FieldTitle { get; private set; }

        /// <summary>The text of the value the criteria was initialized from, or null.</summary>
        [XmlIgnore]
        public string ValueText { get; private set; }

        /// <summary>
        /// Initializes the criteria from a value of a result row (drill down): remembers the field and the value's
        /// text; derived criteria also take the value itself.
        /// </summary>
        /// <param name="proxy">Datastore SDK proxy interface</param>
        /// <param name="fieldName">Name of the field</param>
        /// <param name="value">Value of the field</param>
        /// <param name="fields">The fields of the report, which give the field's title</param>
        public virtual void InitializeFromFields(IDatastoreProxy proxy, string fieldName, object value, FieldsCollection fields)
        {
            IField field = fields != null ? fields.GetField(fieldName) : null;
            FieldTitle = field != null ? field.Title : fieldName;
            ValueText = value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The text shown for the criteria. The base summary names the value it was initialized from, or is one empty
        /// line when there is none.
        /// </summary>
        /// <param name="proxy">Datastore SDK proxy interface</param>
        public virtual CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            var summary = new CriteriaSummary();
            summary.Add(ValueText != null ? FieldTitle : null, ValueText ?? string.Empty);
            return summary;
        }
    }

    /// <summary>The lines that describe a criteria: each an optional label and a text.</summary>
    public class CriteriaSummary
    {
        private readonly List<KeyValuePair<string, string>> m_lines = new List<KeyValuePair<string, string>>();

        public CriteriaSummary()
        {
        }

        /// <summary>A summary of the lines given, each a label and its text (040's troubleshooter filter).</summary>
        public CriteriaSummary(IList<KeyValuePair<string, string>> lines)
        {
            foreach (var line in lines)
            {
                Add(line.Key, line.Value);
            }
        }

        /// <summary>A summary of one line with no label.</summary>
        public CriteriaSummary(string text)
        {
            Add(null, text);
        }

        /// <summary>Adds a line; a null label shows the text alone.</summary>
        public void Add(string label, string text)
        {
            m_lines.Add(new KeyValuePair<string, string>(label, text ?? string.Empty));
        }

        /// <summary>The lines, one a line, as "label: text" or "text".</summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine, m_lines.Select(l => string.IsNullOrEmpty(l.Key) ? l.Value : l.Key + ": " + l.Value));
        }
    }

    /// <summary>A criteria holding a list of enum values.</summary>
    public abstract class EnumCriteriaBase : Criteria
    {
        /// <summary>The values held, as a list.</summary>
        [XmlIgnore]
        public abstract IList ItemsList { get; }

        /// <summary>Adds the value when it is one of the criteria's enum and not held yet.</summary>
        public abstract void AddItem(object item);

        /// <summary>Removes the value when it is held.</summary>
        public abstract void RemoveItem(object item);
    }
}
