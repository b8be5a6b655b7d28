using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A class used to search for events archived in the streaming system
    /// ie: motion, camera connection etc.
    /// </summary>
    [XmlRoot("EventSearchCriteria2")]
    public class EventSearchCriteria : DateTimeSearchCriteria
    {
        /// <summary>
        /// Events types to use to filter search results
        /// </summary>
        [XmlIgnore]
        private List<ArchiverEventType> m_types;

        /// <summary>
        /// Gets or sets types of archived events to query. May be an empty collection. New EventTypes may be added in SDK updates. 
        /// If Types is populated with a value not supported by other versions of the SDK, (un)serialization may behave unpredictably or outright fail.
        /// </summary>
        /// <value>The types.</value>
        [XmlIgnore]
        public List<ArchiverEventType> Types
        {
            // The list is created on first read, so the getter never returns null.
            get { return m_types ?? (m_types = new List<ArchiverEventType>()); }
            // Setting null stores an empty list, which keeps the getter's never-null rule.
            set { m_types = value ?? new List<ArchiverEventType>(); }
        }

        /// <summary>
        /// Method used by XmlSerializer to serialize <see cref="Types"/>.
        /// </summary>
        /// <remarks>Legacy: Do not call this method. Use the <see cref="Types"/> Property instead.</remarks>
        [XmlElement("Types")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int[] TypesIntArray
        {
            // This can return null when the list was never created, which leaves the Types element
            // out of the XML.
            get { return m_types?.Cast<int>().ToArray(); }
            // A missing Types element deserializes to an empty list. Each int is cast to the enum
            // without validation.
            set { m_types = value?.Select(x => (ArchiverEventType)x).ToList() ?? new List<ArchiverEventType>(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventSearchCriteria"/> class.
        /// </summary>
        public EventSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null)
            : base(sourceColl, filter)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="copyCriteria"></param>
        internal EventSearchCriteria(QueryCriteria copyCriteria) : base(copyCriteria)
        {
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer; the real values are filled from the XML
        /// afterwards.
        /// </summary>
        internal EventSearchCriteria() : base(Guid.Empty, null)
        {
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // StringJoin on Types is always safe because the getter never returns null.
            return string.Format("EventSearch - {0} - {1} {2} to {3} {4} (Types:{5})",
                                 SourceCollection, StartTime.ToShortDateString(), StartTime.ToShortTimeString(),
                                 EndTime.ToShortDateString(), EndTime.ToShortTimeString(), Types.StringJoin(","));
        }
    }
}
