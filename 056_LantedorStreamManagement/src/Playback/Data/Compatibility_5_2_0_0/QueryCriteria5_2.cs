using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0
{
    /// <summary>
    /// Base DateTime search filter criteria for the archiving
    /// </summary>
    public abstract class DateTimeSearchCriteria5_2 : QueryCriteria5_2
    {
        /// <summary>
        /// Gets or sets the time at which to end the search. Precision of the search is affected by <see cref="DateTimePrecisionInMilliseconds"/>
        /// if set to zero, uses <see cref="EndTimeSearchComparison"/> as a search operator. Zero, by default.
        /// </summary>
        /// <value>The end time.</value>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the search comparison to be used on the <see cref="EndTime"/> search variable. <see cref="SearchComparison.Equal"/> by default.
        /// </summary>
        public SearchComparison EndTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets or sets the time at which to start the search. Precision of the search is affected by <see cref="DateTimePrecisionInMilliseconds"/>
        /// if set to zero, uses <see cref="StartTimeSearchComparison"/> as a search operator. Zero, by default.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the search comparison to be used on the <see cref="StartTime"/> search variable. <see cref="SearchComparison.Equal"/> by default.
        /// </summary>
        public SearchComparison StartTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets or sets the time which is the upper limit for start times (ie all start times MUST be less than this). Zero, by default.
        /// </summary>
        public DateTime StartTimeUpperLimit { get; set; }

        /// <summary>
        /// Gets or sets the search comparison to be used on the <see cref="StartTimeUpperLimit"/> search variable. <see cref="SearchComparison.Equal"/> by default.
        /// </summary>
        public SearchComparison StartTimeUpperLimitSearchComparison { get; set; }

        /// <summary>
        /// Gets or sets the DateTime comparison precision (milliseconds). Defaults to
        /// zero. Value cannot be negative.
        /// </summary>
        /// <remarks>If the value is zero, the operand in the query on date time will
        /// be changed from = to >= or &lt;=. If the value is different than zero, the
        /// search window will be reduced around the provided value. Consequently, the
        /// results will include all archives that fall within the range of
        /// StartTime-(DateTimePrecision/2) and EndTime+(DateTimePrecision/2). By
        /// example. Imagine a mosaic where all the cameras (mosaic1 with 3 cameras and
        /// mosaic2 with 3 cameras) are to be played as a single virtual mosaic
        /// (ArchiveSequencer). In that scenario, we will have two SequenceSearch which
        /// let the possibliity of archives not matching perfectly adjacent edges. Even
        /// though visually the results appear to be displayed on the same screen, they
        /// are effectively two continuous series of archives. Imagine timeline: cam1m1
        /// |--------------------------------------|-----------------------------------|
        /// cam2m1 |-------------------------------------|----------------------------------| cam3m1
        /// |--------------------------------------|----------------------------------| | cam4m2
        /// |----------------------------------------|---------------------------------- | | cam5m2
        /// |------------------------------------|-------------------------------- | | | | cam6m2 |
        /// |--------------------------------------|----------------------------| ^ ^ ^ ^ ^ ^ t1 t2
        /// t3 t4 t5 t6 t7 t8 By having a non-Zero precision the query dialed over the time
        /// period will automatically include all digital snippet within the range (t2,t7)
        /// plus/minus precision. This avoid having holes within an otherwise continuous
        /// player. The only risk is to see overlap in digital snippets. Also the boundaries
        /// hint at the earliest and latest time to be considered
        /// </remarks>
        [XmlIgnore]
        public TimeSpan DateTimePrecision { get; set; }

        /// <summary>
        /// Serialization property only. Gets or sets the time precisision in milliseconds.
        /// </summary>
        [XmlElement("DateTimePrecision")]
        public double DateTimePrecisionInMilliseconds { get { return DateTimePrecision.TotalMilliseconds; }
            // A negative value gives a negative TimeSpan; nothing here rejects it.
            set { DateTimePrecision = TimeSpan.FromMilliseconds(value); }
        }
    }

    [DataContract]
    public class Event5_2 : ArchiverPersistenceData<Event5_2>, Video.IO.IG64Event
    {
        /// <summary>
        /// Event type numbers that this older format accepts.
        /// </summary>
        public static readonly int[] SupportedEventTypes =
            new[]
                {
                    1, 2, 3, 4, 6, 7, 8, 13, 14, 15, 16, 17, 18, 19, 20, 1545, 1546,
                    1073741834, 1073741840, 1073741851
                };

        public Event5_2()
        {
        }

        public Event5_2(DateTime timestamp, Video.IO.ArchiverEventType type, int value, string note, string xmlData,
                        Guid archiverGuid, Guid sourceGuid, int databaseId)
        {
            Timestamp = timestamp;
            Type = type;
            Value = value;
            Note = note;
            XmlData = xmlData;
            ArchiverGuid = archiverGuid;
            SourceGuid = sourceGuid;
            DatabaseId = databaseId;
        }

        /// <summary>
        /// Gets or sets the note that is attached to this event.
        /// </summary>
        /// <value>The note.</value>
        [DataMember]
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets the time at which this event occurred.
        /// </summary>
        /// <value>The time.</value>
        [DataMember]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the type of event that was archived.
        /// </summary>
        /// <value>The type.</value>
        [DataMember]
        public Video.IO.ArchiverEventType Type { get; set; }

        /// <summary>
        /// Gets or sets the custom event value which is to be specified when a custom event occurs
        /// </summary>
        /// <value>The value.</value>
        [DataMember]
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets the custom xml data for each event type.
        /// </summary>
        [DataMember]
        public string XmlData { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Remark: do not call Timestamp.ToLocalString since we are possibly in the context of archive where the LogTimeKind is forced to be UTC or reset in a specific timezone
            return Timestamp + ": " + Type + " (Val=" + Value + " Note=" + Note + ")";
        }
    }

    /// <summary>
    /// A class used to search for events archived in the streaming system
    /// ie: motion, camera connection etc.
    /// </summary>
    [XmlRoot("EventSearchCriteria")]
    public class EventSearchCriteria5_2 : DateTimeSearchCriteria5_2
    {
        /// <summary>
        /// Events types to use to filter search results
        /// </summary>
        [XmlElement("Types")]
        private List<Video.IO.ArchiverEventType> m_types;

        /// <summary>
        /// Gets a value indicating whether there has been a call to set <see cref="TypesArray"/>
        /// </summary>
        /// <value><c>true</c> if is type set; otherwise, <c>false</c>.</value>
        public bool IsTypeSet { get; set; }

        /// <summary>
        /// Gets or sets types of archived events to query. May be an empty collection. New EventTypes may be added in SDK updates. 
        /// If Types is populated with a value not supported by other versions of the SDK, (un)serialization may behave unpredictably or outright fail.
        /// </summary>
        /// <value>The types.</value>
        [XmlElement("Types")]
        public Video.IO.ArchiverEventType[] TypesArray
        {
            // Null when no types were ever set, so the Types element is left out of the XML.
            get
            {
                return m_types == null ? null : m_types.ToArray();
            }
            set
            {
                // Setting null is ignored and leaves both the list and IsTypeSet unchanged.
                if (value != null)
                {
                    m_types = new List<Video.IO.ArchiverEventType>(value);
                    IsTypeSet = true;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventSearchCriteria"/> class.
        /// </summary>
        public EventSearchCriteria5_2()
        {
        }

        public EventSearchCriteria5_2(EventSearchCriteria eventSearchCriteria)
        {
            DateTimeAscending = eventSearchCriteria.DateTimeAscending;
            DateTimePrecision = eventSearchCriteria.DateTimePrecision;
            // DateTimePrecision and its milliseconds form are two views of one value; assigning
            // both writes the same value twice.
            DateTimePrecisionInMilliseconds = eventSearchCriteria.DateTimePrecisionInMilliseconds;
            EndTime = eventSearchCriteria.EndTime;
            EndTimeSearchComparison = eventSearchCriteria.EndTimeSearchComparison;
            MaximumResultsCount = eventSearchCriteria.MaximumResultsCount;
            Source = eventSearchCriteria.SourceCollection;
            StartTime = eventSearchCriteria.StartTime;
            StartTimeSearchComparison = eventSearchCriteria.StartTimeSearchComparison;
            StartTimeUpperLimit = eventSearchCriteria.StartTimeUpperLimit;
            StartTimeUpperLimitSearchComparison = eventSearchCriteria.StartTimeUpperLimitSearchComparison;
            // Types is never null, so this always sets IsTypeSet, even when the list is empty.
            TypesArray = eventSearchCriteria.Types.ToArray();
        }

        public override QueryCriteria Upgrade()
        {
            return new EventSearchCriteria(Source)
                {
                    DateTimeAscending = DateTimeAscending,
                    MaximumResultsCount = MaximumResultsCount,
                    DateTimePrecision = DateTimePrecision,
                    DateTimePrecisionInMilliseconds = DateTimePrecisionInMilliseconds,
                    EndTime = EndTime,
                    EndTimeSearchComparison = EndTimeSearchComparison,
                    StartTime = StartTime,
                    StartTimeSearchComparison = StartTimeSearchComparison,
                    StartTimeUpperLimit = StartTimeUpperLimit,
                    StartTimeUpperLimitSearchComparison = StartTimeUpperLimitSearchComparison,
                    Types = new List<Video.IO.ArchiverEventType>(TypesArray ?? new Video.IO.ArchiverEventType[0])
                };
        }
    }

    /// <summary>
    /// A class used to search for events archived in FileManager database
    /// </summary>
    public abstract class QueryCriteria5_2
    {
        public abstract QueryCriteria Upgrade();

        /// <summary>
        /// Downgrades the specified query criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public static QueryCriteria5_2 Downgrade(QueryCriteria criteria)
        {
            // Exact type match: a subclass of these criteria falls through to
            // NotSupportedException.
            if (criteria.GetType() == typeof(EventSearchCriteria))
            {
                return new EventSearchCriteria5_2(criteria as EventSearchCriteria);
            }

            if (criteria.GetType() == typeof(SequenceSearchCriteria))
            {
                return new SequenceSearchCriteria5_2(criteria as SequenceSearchCriteria);
            }

            if (criteria.GetType() == typeof(SourceSearchCriteria))
            {
                return new SourceSearchCriteria5_2(criteria as SourceSearchCriteria);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets a value indicating whether results should be in ascending or descending order
        /// (if applicable to the type of result - ie: ascending timestamp order)
        /// </summary>
        /// <value>If <c>true</c> ascending otherwise descending.</value>
        /// <remarks>Sorting with date/time is supported since 4.2</remarks>
        public bool DateTimeAscending { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of results to return from this search.
        /// </summary>
        /// <value>The maximum results count.</value>
        public int MaximumResultsCount { get; set; }

        /// <summary>
        /// Gets or sets the source collection to be queried.
        /// </summary>
        /// <value>The source collection.</value>
        public Guid Source { get; set; }

        /// <summary>
        /// Collects unknown elements so that XML from other versions still deserializes.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Compatibility { get; set; }

        /// <summary>
        /// Deserializes the specified XML.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        public static QueryCriteria Deserialize(string xml)
        {
            // A null XmlResolver stops external entities and DTDs from being resolved while
            // loading untrusted XML.
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            if (doc.DocumentElement == null)
            {
                throw new Exception("Invalid Xml string.");
            }

            Type type;

            // Only the older root names without the 2 suffix are accepted; the newer types use
            // names ending in 2.
            string rootName = doc.DocumentElement.Name;
            switch (rootName)
            {
                case "SourceSearchCriteria":
                    type = typeof(SourceSearchCriteria5_2);
                    break;
                case "EventSearchCriteria":
                    type = typeof(EventSearchCriteria5_2);
                    break;
                case "SequenceSearchCriteria":
                    type = typeof(SequenceSearchCriteria5_2);
                    break;
                default:
                    throw new NotSupportedException();
            }

            // The text is parsed a second time here, now as UTF-8 bytes for XmlSerializer.
            using (var reader = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var serializer = new XmlSerializer(type);
                // Every deserialized result is converted to the current criteria type before it is
                // returned.
                return ((QueryCriteria5_2)serializer.Deserialize(reader)).Upgrade();
            }
        }

        /// <summary>
        /// Serializes the specified criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public static string Serialize(QueryCriteria criteria)
        {
            QueryCriteria5_2 criteria5_2 = Downgrade(criteria);
            using (var writer = new MemoryStream())
            {
                var serializer = new XmlSerializer(criteria5_2.GetType());
                serializer.Serialize(writer, criteria5_2);
                // XmlSerializer writes no byte order mark to a stream, so the returned string
                // starts with the XML declaration.
                return Encoding.UTF8.GetString(writer.ToArray());
            }
        }
    }

    /// <summary>
    /// A class used to search for sequences files which are chronological sets of archived video snippets ie G64 files
    /// </summary>
    [XmlRoot("SequenceSearchCriteria")]
    public class SequenceSearchCriteria5_2 : DateTimeSearchCriteria5_2
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceSearchCriteria"/> class.
        /// </summary>
        public SequenceSearchCriteria5_2()
        {
        }

        public SequenceSearchCriteria5_2(SequenceSearchCriteria sequenceSearchCriteria)
        {
            Source = sequenceSearchCriteria.SourceCollection;
            DateTimeAscending = sequenceSearchCriteria.DateTimeAscending;
            MaximumResultsCount = sequenceSearchCriteria.MaximumResultsCount;
            DateTimePrecision = sequenceSearchCriteria.DateTimePrecision;
            DateTimePrecisionInMilliseconds = sequenceSearchCriteria.DateTimePrecisionInMilliseconds;
            EndTime = sequenceSearchCriteria.EndTime;
            EndTimeSearchComparison = sequenceSearchCriteria.EndTimeSearchComparison;
            StartTime = sequenceSearchCriteria.StartTime;
            StartTimeSearchComparison = sequenceSearchCriteria.StartTimeSearchComparison;
            StartTimeUpperLimit = sequenceSearchCriteria.StartTimeUpperLimit;
            StartTimeUpperLimitSearchComparison = sequenceSearchCriteria.StartTimeUpperLimitSearchComparison;
        }

        public override QueryCriteria Upgrade()
        {
            return new SequenceSearchCriteria(Source)
                {
                    DateTimeAscending = DateTimeAscending,
                    MaximumResultsCount = MaximumResultsCount,
                    DateTimePrecision = DateTimePrecision,
                    DateTimePrecisionInMilliseconds = DateTimePrecisionInMilliseconds,
                    EndTime = EndTime,
                    EndTimeSearchComparison = EndTimeSearchComparison,
                    StartTime = StartTime,
                    StartTimeSearchComparison = StartTimeSearchComparison,
                    StartTimeUpperLimit = StartTimeUpperLimit,
                    StartTimeUpperLimitSearchComparison = StartTimeUpperLimitSearchComparison
                };
        }
    }

    /// <summary>
    /// A class used to search for sources archived in FileManager database
    /// </summary>
    [XmlRoot("SourceSearchCriteria")]
    public class SourceSearchCriteria5_2 : QueryCriteria5_2
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SourceSearchCriteria"/> class.
        /// </summary>
        public SourceSearchCriteria5_2()
        {
        }

        public SourceSearchCriteria5_2(SourceSearchCriteria sourceSearchCriteria)
        {
            Source = sourceSearchCriteria.SourceCollection;
            DateTimeAscending = sourceSearchCriteria.DateTimeAscending;
            MaximumResultsCount = sourceSearchCriteria.MaximumResultsCount;
        }

        public override QueryCriteria Upgrade()
        {
            return new SourceSearchCriteria(Source)
                {
                    DateTimeAscending = DateTimeAscending,
                    MaximumResultsCount = MaximumResultsCount
                };
        }

    }
}
