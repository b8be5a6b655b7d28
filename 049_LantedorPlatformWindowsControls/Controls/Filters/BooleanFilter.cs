// Written from its callers in 040 (the yes/no options of the access rule report: expand cardholders, include
// perimeter entities).
using System.Windows.Controls;
using System.Xml.Serialization;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>A yes/no option of a report.</summary>
    [XmlRoot]
    public class BooleanCriteria : Criteria
    {
        /// <summary>
        /// The parameterless constructor lets XmlSerializer create the criteria when reading it
        /// back.
        /// </summary>
        public BooleanCriteria()
        {
        }

        public BooleanCriteria(bool value)
        {
            Value = value;
        }

        /// <summary>
        /// Serialized as an attribute of the root element, for example Value="true".
        /// </summary>
        [XmlAttribute]
        public bool Value { get; set; }

        public override string ToString()
        {
            // Gives "True" or "False".
            return Value.ToString();
        }
    }

    /// <summary>A check box filter; its value is a <see cref="BooleanCriteria"/>.</summary>
    public class BooleanFilter : FilterBase
    {
        private readonly CheckBox m_checkBox = new CheckBox();

        public BooleanFilter()
        {
            // Checking and unchecking feed the same handler, so every toggle rebuilds Value.
            m_checkBox.Checked += OnCheckChanged;
            m_checkBox.Unchecked += OnCheckChanged;
            Content = m_checkBox;
            // Starts as a false value, matching the check box's initial unchecked state.
            Value = new BooleanCriteria(false);
        }

        public override void Reset()
        {
            base.Reset();
            // Unchecking a checked box raises Unchecked, which rebuilds Value as false.
            m_checkBox.IsChecked = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_checkBox.Checked -= OnCheckChanged;
                m_checkBox.Unchecked -= OnCheckChanged;
            }

            base.Dispose(disposing);
        }

        protected override void InitializeValue()
        {
            var criteria = Value as BooleanCriteria;
            // Only a differing state is written, because setting IsChecked raises Checked or
            // Unchecked and so rebuilds Value.
            if (criteria != null && m_checkBox.IsChecked != criteria.Value)
            {
                m_checkBox.IsChecked = criteria.Value;
            }

            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            // A new criteria object is made each time, and a null (indeterminate) state counts as
            // false.
            Value = new BooleanCriteria(m_checkBox.IsChecked == true);
        }

        private void OnCheckChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshValue();
        }
    }
}
