// Written from its callers in 040 (the cardholder status report's sharing filter: shared entities, and among them
// those whose shared values were overridden locally).
using System.Windows.Controls;
using System.Xml.Serialization;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>Which shared entities to list: shared ones, and whether to search their local overrides.</summary>
    [XmlRoot]
    public class EntitySharingCriteria : Criteria
    {
        /// <summary>Only entities shared from another system.</summary>
        [XmlAttribute]
        public bool Shared { get; set; }

        /// <summary>True to filter the shared entities on <see cref="SharedOverride"/>.</summary>
        [XmlAttribute]
        public bool SharedOverrideSearch { get; set; }

        /// <summary>With <see cref="SharedOverrideSearch"/>: true for the overridden ones, false for the others.</summary>
        [XmlAttribute]
        public bool SharedOverride { get; set; }
    }

    /// <summary>Three check boxes; the value is an <see cref="EntitySharingCriteria"/>.</summary>
    public class EntitySharingFilter : FilterBase
    {
        private readonly CheckBox m_shared = new CheckBox();
        private readonly CheckBox m_overrideSearch = new CheckBox();
        private readonly CheckBox m_override = new CheckBox();

        public EntitySharingFilter()
        {
            var panel = new StackPanel();
            foreach (CheckBox box in new[] { m_shared, m_overrideSearch, m_override })
            {
                box.Checked += OnCheckChanged;
                box.Unchecked += OnCheckChanged;
                panel.Children.Add(box);
            }

            Content = panel;
            Value = new EntitySharingCriteria();
        }

        protected override void InitializeValue()
        {
            var criteria = Value as EntitySharingCriteria;
            if (criteria != null)
            {
                m_shared.IsChecked = criteria.Shared;
                m_overrideSearch.IsChecked = criteria.SharedOverrideSearch;
                m_override.IsChecked = criteria.SharedOverride;
            }

            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            Value = new EntitySharingCriteria
            {
                Shared = m_shared.IsChecked == true,
                SharedOverrideSearch = m_overrideSearch.IsChecked == true,
                SharedOverride = m_override.IsChecked == true,
            };
        }

        private void OnCheckChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsInSetup)
            {
                RefreshValue();
            }
        }
    }
}
