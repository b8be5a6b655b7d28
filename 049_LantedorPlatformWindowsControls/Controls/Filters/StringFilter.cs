// Written from its callers in 049 (name, description and other text filters of the entity search).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>A searched text and how it is matched.</summary>
    [XmlRoot]
    public class StringCriteria : Criteria
    {
        /// <summary>A value matched as the user's search parameters say by default: contained (040's visitor filter).</summary>
        public StringCriteria(string value)
            : this(value, StringSearchMode.Contains)
        {
        }

        public StringCriteria(string value, StringSearchMode searchMode)
        {
            Value = value ?? string.Empty;
            SearchMode = searchMode;
        }

        [XmlElement]
        public string Value { get; set; }

        [XmlAttribute]
        public StringSearchMode SearchMode { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>A text box filter; its value is a <see cref="StringCriteria"/>. Enter launches the search.</summary>
    public class StringFilter : FilterBase
    {
        private readonly TextBox m_textBox = new TextBox();
        private StringSearchMode m_searchMode = StringSearchMode.Contains;

        public StringFilter()
        {
            m_textBox.TextChanged += OnTextChanged;
            m_textBox.KeyDown += OnTextKeyDown;
            Content = m_textBox;
            Value = new StringCriteria(string.Empty, m_searchMode);
        }

        /// <summary>The searched text.</summary>
        public string TextSearch
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value ?? string.Empty; }
        }

        public override void Reset()
        {
            base.Reset();
            TextSearch = string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_textBox.TextChanged -= OnTextChanged;
                m_textBox.KeyDown -= OnTextKeyDown;
            }

            base.Dispose(disposing);
        }

        protected override void InitializeValue()
        {
            var criteria = Value as StringCriteria;
            if (criteria != null)
            {
                m_searchMode = criteria.SearchMode;
                if (m_textBox.Text != criteria.Value)
                {
                    m_textBox.Text = criteria.Value ?? string.Empty;
                }
            }

            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            Value = new StringCriteria(m_textBox.Text, m_searchMode);
        }

        protected override void UpdateSummary()
        {
            Summary = m_textBox.Text;
            ShortSummary = m_textBox.Text;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing applies the filter, as a text left in the box is meant to be searched.
            if (!string.IsNullOrEmpty(m_textBox.Text) && !IsInSetup)
            {
                IsApplied = true;
            }

            RefreshValue();
        }

        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                OnLaunchReport();
            }
        }
    }
}
