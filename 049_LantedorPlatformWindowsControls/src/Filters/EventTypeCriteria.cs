/*
 * Holds a set of event types as a filter criterion and turns it into display text. Values can be
 * given as EventTypeData or as integers converted with EnumHelper.SafeCast. When the set is empty,
 * GetSummary falls back to the base summary. Otherwise GetSummaryFromNames resolves each event's
 * name, taking negative types from the system configuration's custom events and the others from
 * the language resources, and packs the names into lines of about 100 characters.
 */
namespace Lantedor.Platform.Windows.Controls.Filters
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    using System.Xml.Serialization;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Windows.Data.Criterias;
    using Lantedor.Utils;

    /// <summary>
    /// Criteria class for building a dynamic query based on a list of events. This includes support for custom events.
    /// </summary>
    [XmlRoot]
    public class EventTypeCriteria : Criteria
    {
        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <value>
        /// The events.
        /// </value>
        [XmlElement]
        public virtual Collection<EventTypeData> Values { get; set; }

        /// <summary>
        /// Starts with an empty collection so that callers can add values without a null check.
        /// </summary>
        public EventTypeCriteria()
        {
            this.Values = new Collection<EventTypeData>();
        }

        /// <summary>
        /// Collection&lt;T&gt; built from an IList&lt;T&gt; wraps that list rather than copying it,
        /// so a change made through either one is seen by the other.
        /// </summary>
        public EventTypeCriteria(IList<EventTypeData> values)
        {
            this.Values = new Collection<EventTypeData>(values);
        }

        public EventTypeCriteria(List<int> values)
        {
            this.Values = new Collection<EventTypeData>();

            foreach (int data in values)
            {
                this.Values.Add(EnumHelper.SafeCast<EventTypeData>(data));
            }
        }

        /// <summary>
        /// Gets events in data
        /// </summary>
        /// <returns>A Collection of EventData</returns>
        public Collection<EventTypeData> GetEventsData()
        {
            // Returns the live collection, so changes made through it alter this criteria.
            return this.Values;
        }

        /// <summary>
        /// Builds a summary with the appropriate text to display.
        /// </summary>
        /// <param name="proxy">Datastore SDK proxy interface</param>
        /// <returns>CriteriaSummary containing the strings required to display the resquested data.</returns>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            if (this.Values != null && this.Values.Count > 0)
            {
                return this.GetSummaryFromNames(proxy);
            }

            return base.GetSummary(proxy);
        }

        private CriteriaSummary GetSummaryFromNames(IDatastoreProxy proxy)
        {
            if (this.Values != null)
            {
                List<string> chunks = new List<string>();
                StringBuilder sb = new StringBuilder();
                IList<EventTypeData> eventsOccured = new List<EventTypeData>();

                // count goes up for every value the loop visits, including duplicates and values
                // with no name, so at most five values are examined. With seven values, values one
                // to five are processed, and at count 6 "..." is appended and the loop stops. With
                // exactly five values the loop ends without the marker.
                int count = 1;
                foreach (EventTypeData eventTypeData in this.Values)
                {
                    if (count == 6)
                    {
                        sb.Append("...");
                        break;
                    }

                    if (!eventsOccured.Contains(eventTypeData))
                    {
                        eventsOccured.Add(eventTypeData);
                        string name = string.Empty;

                        // Negative types are custom events, looked up by type in the system
                        // configuration. If the configuration is null, the name stays empty and
                        // nothing is appended.
                        if (eventTypeData.Type < 0)
                        {
                            // It's a custom event
                            IBOSystemConfiguration configuration = proxy.EntityManager.SystemConfiguration;
                            if (configuration != null)
                            {
                                name = configuration.GetCustomEvent(eventTypeData.Type).EventName;
                            }
                        }
                        else
                        {
                            // It's an existing event
                            name = TLanguage.GetString(EventBuilder.GetName(eventTypeData));
                        }

                        if (!string.IsNullOrEmpty(name))
                        {
                            // A name that would push the current line past 100 characters starts a
                            // new chunk. For example, a line of length 95 plus a name of length 10
                            // gives 105, so the line is flushed with its trailing ", ".
                            if ((sb.Length + name.Length) > 100)
                            {
                                chunks.Add(sb.ToString());
                                sb.Clear();
                            }

                            sb.AppendFormat("{0}, ", name);
                        }
                    }

                    count++;
                }

                // Remove the trailing ", " if there is one
                if (sb.Length > 2 && sb[sb.Length - 1] != '.')
                {
                    // This is skipped when the text ends with "...", so the marker is kept along
                    // with the ", " before it.
                    sb = sb.Remove(sb.Length - 2, 2);
                }

                // The last line is always added, even when it is empty, so the summary has at
                // least one entry.
                chunks.Add(sb.ToString());

                CriteriaSummary criteriaSummary = new CriteriaSummary();

                foreach (string resource in chunks)
                {
                    criteriaSummary.Add(null, resource);
                }

                return criteriaSummary;
            }

            return new CriteriaSummary(string.Empty);
        }
    }
}
