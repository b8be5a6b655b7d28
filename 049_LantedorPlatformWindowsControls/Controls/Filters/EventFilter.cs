// Written from its callers in 040 (the event type filters of the activity reports: an EventFilterConfig type among
// the [ReportFilter] parameters names the events to leave out).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// A list of event types to check; its value is an <see cref="EventTypeCriteria"/> of the checked ones. The list
    /// holds every event type but the configuration's exclusions (no table of the events each entity type reports
    /// is written yet, so the configuration's entity types do not narrow it).
    /// </summary>
    public class EventFilter : FilterBase
    {
        private readonly ListBox m_list = new ListBox { SelectionMode = SelectionMode.Multiple };

        public EventFilter()
        {
            m_list.SelectionChanged += OnSelectionChanged;
            Content = m_list;
            FillEvents(new List<EventTypeData>());
            Value = new EventTypeCriteria();
        }

        public override void SetParameters(params object[] objParams)
        {
            foreach (object parameter in objParams ?? new object[0])
            {
                var configType = parameter as Type;
                if (configType != null && typeof(EventFilterConfig).IsAssignableFrom(configType))
                {
                    var config = (EventFilterConfig)Activator.CreateInstance(configType);
                    FillEvents(config.Exclusions ?? new List<EventTypeData>());
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            m_list.SelectedItems.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_list.SelectionChanged -= OnSelectionChanged;
            }

            base.Dispose(disposing);
        }

        protected override void InitializeValue()
        {
            var criteria = Value as EventTypeCriteria;
            if (criteria != null && criteria.Values != null)
            {
                m_list.SelectedItems.Clear();
                foreach (EventTypeData item in m_list.Items)
                {
                    if (criteria.Values.Contains(item))
                    {
                        m_list.SelectedItems.Add(item);
                    }
                }
            }

            UpdateSummary();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();
            Value = new EventTypeCriteria(m_list.SelectedItems.OfType<EventTypeData>().ToList());
        }

        private void FillEvents(IList<EventTypeData> exclusions)
        {
            m_list.Items.Clear();
            foreach (EventType eventType in Enum.GetValues(typeof(EventType)).Cast<EventType>().Distinct())
            {
                var item = new EventTypeData(eventType);
                if (!exclusions.Contains(item))
                {
                    m_list.Items.Add(item);
                }
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsInSetup)
            {
                RefreshValue();
            }
        }
    }
}
