using System;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.StreamManagement.Playback.Data
{
    public abstract class QueryCriteria
    {
        #region Query Criterias

        public bool DateTimeAscending { get; set; }
        public int MaximumResultsCount { get; set; }
        public Guid SourceCollection { get; set; }
        public StreamSourceFilter Filter { get; set; }

        /// <summary>
        /// Keeps XML elements that this type does not know about, so that data from other versions
        /// can be read back.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Compatibility { get; set; }

        #endregion

        /// <summary>
        /// Base constructor
        /// </summary>
        protected QueryCriteria(Guid sourceColl, StreamSourceFilter filter = null)
        {
            SourceCollection = sourceColl;
            Filter = filter ?? new StreamSourceFilter();
            // -1 is the default value for the result limit.
            MaximumResultsCount = -1;
            DateTimeAscending = true;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="copy"></param>
        protected QueryCriteria(QueryCriteria copy)
        {
            SourceCollection = copy.SourceCollection;
            // The filter is copied so that changes to the copy do not affect the source object.
            Filter = new StreamSourceFilter(copy.Filter);
            MaximumResultsCount = copy.MaximumResultsCount;
            DateTimeAscending = copy.DateTimeAscending;
        }

        public static QueryCriteria Deserialize(string xml, Version version)
        {
            // A null version is treated as an older client, and its data is read in the 5.2
            // format.
            if (version == null || version < FeatureVersions.NStream)
            {
                return QueryCriteria5_2.Deserialize(xml);
            }

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            if (xmlDoc.DocumentElement == null)
            {
                throw new Exception("Invalid Xml string.");
            }

            Type xmlType;

            // The root element name decides the concrete criteria type; each root name ends in
            // "2".
            switch (xmlDoc.DocumentElement.Name)
            {
                case "SourceSearchCriteria2":
                    xmlType = typeof(SourceSearchCriteria);
                    break;
                case "EventSearchCriteria2":
                    xmlType = typeof(EventSearchCriteria);
                    break;
                case "SequenceSearchCriteria2":
                    xmlType = typeof(SequenceSearchCriteria);
                    break;
                case "VideoFileSearchCriteria2":
                    xmlType = typeof(VideoFileSearchCriteria);
                    break;
                default:
                    throw new NotSupportedException();
            }

            using (var stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
            {
                // A new serializer is built on every call.
                var serializer = new XmlSerializer(xmlType);
                return (QueryCriteria)serializer.Deserialize(stream);
            }
        }

        public static string Serialize(QueryCriteria criteria, Version clientVersion)
        {
            // Clients with no version or an older version get the 5.2 format.
            if (clientVersion == null || clientVersion < FeatureVersions.NStream)
            {
                return QueryCriteria5_2.Serialize(criteria);
            }

            var originalFilter = criteria.Filter;
            if (clientVersion < FeatureVersions.UnitReplacementOrigin)
            {
                // A copy of the filter is changed, so the caller's object keeps the
                // UnitReplacement origin once serialization is done.
                criteria.Filter = new StreamSourceFilter(originalFilter);
                criteria.Filter.OriginTypes.Remove(OriginType.UnitReplacement);
            }

            try
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    var serializer = new XmlSerializer(criteria.GetType());
                    serializer.Serialize(stream, criteria);
                    return System.Text.Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            finally
            {
                criteria.Filter = originalFilter;
            }
        }

        public string ToXml(Version clientVersion)
        {
            return Serialize(this, clientVersion);
        }
    }

    /// <summary>
    /// DateTime search criteria
    /// </summary>
    public abstract class DateTimeSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Look entries with a time less/greater/etc. than this value.
        /// </summary>
        /// <remarks>
        /// The comparison is determined by the EndTimeSearchComparison property.
        /// </remarks>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// The comparison to do wiith the EndTime.
        /// </summary>
        public SearchComparison EndTimeSearchComparison { get; set; }

        /// <summary>
        /// Property used to make sure the EndTime is set.
        /// </summary>
        [XmlIgnore]
        public bool IsEndTimeSet
        {
            // DateTime.MaxValue is the value that means the end time was not set.
            get { return EndTime != DateTime.MaxValue; }
        }

        /// <summary>
        /// Look for entries with a time less/greater/etc. than this value
        /// </summary>
        /// <remarks>This value must lies between StartTime and EndTime
        /// The comparison is determined by the StartTimeSearchComparison property.
        /// </remarks>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The comparison to do wiith the StartTime.
        /// </summary>
        public SearchComparison StartTimeSearchComparison { get; set; }

        /// <summary>
        /// Property used to make sure the StartTime is set.
        /// </summary>
        [XmlIgnore]
        public bool IsStartTimeSet
        {
            // DateTime.MinValue is the value that means the start time was not set.
            get { return StartTime != DateTime.MinValue; }
        }

        /// <summary>
        /// Use with StartTime to set a DateTime range
        /// </summary>
        public DateTime StartTimeUpperLimit { get; set; }

        public SearchComparison StartTimeUpperLimitSearchComparison { get; set; }

        /// <summary>
        /// Used to disable exact search.
        /// </summary>
        [XmlIgnore]
        public TimeSpan DateTimePrecision { get; set; }

        /// <summary>
        /// Serialized DateTimePrecision for xmlserializer.
        /// </summary>
        [XmlElement("DateTimePrecision")]
        public double DateTimePrecisionInMilliseconds
        {
            // Only the millisecond value goes into the XML; reading it back turns it into a
            // TimeSpan again.
            get
            {
                return DateTimePrecision.TotalMilliseconds;
            }
            set
            {
                DateTimePrecision = TimeSpan.FromMilliseconds(value);
            }
        }

        protected DateTimeSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null)
            : base(sourceColl, filter)
        {
            // Initialize variables
            StartTime = DateTime.MinValue;
            StartTimeSearchComparison = SearchComparison.Invalid;
            EndTime = DateTime.MaxValue;
            EndTimeSearchComparison = SearchComparison.Invalid;
            StartTimeUpperLimit = DateTime.MinValue;
            StartTimeUpperLimitSearchComparison = SearchComparison.Invalid;
            // The default precision is one second.
            DateTimePrecision = new TimeSpan(0, 0, 0, 1);
        }

        /// <summary>
        /// Needed in order to copy the precision
        /// </summary>
        protected DateTimeSearchCriteria(QueryCriteria copy)
            : base(copy)
        {
            // Initialize variables
            StartTime = DateTime.MinValue;
            // When the source is a date-time criteria its time fields are copied below; otherwise
            // they keep these defaults.
            StartTimeSearchComparison = SearchComparison.Invalid;
            EndTime = DateTime.MaxValue;
            EndTimeSearchComparison = SearchComparison.Invalid;
            StartTimeUpperLimit = DateTime.MinValue;
            StartTimeUpperLimitSearchComparison = SearchComparison.Invalid;
            DateTimePrecision = new TimeSpan(0, 0, 0, 1);

            var dateTimeCopy = copy as DateTimeSearchCriteria;
            if (dateTimeCopy != null)
            {
                StartTime = dateTimeCopy.StartTime;
                StartTimeSearchComparison = dateTimeCopy.StartTimeSearchComparison;
                EndTime = dateTimeCopy.EndTime;
                EndTimeSearchComparison = dateTimeCopy.EndTimeSearchComparison;
                StartTimeUpperLimit = dateTimeCopy.StartTimeUpperLimit;
                StartTimeUpperLimitSearchComparison = dateTimeCopy.StartTimeUpperLimitSearchComparison;
                DateTimePrecision = dateTimeCopy.DateTimePrecision;
            }
        }

        /// <summary>
        /// Set the endtime with a precision
        /// </summary>
        /// <param name="endTime"></param>
        /// <param name="comparison"></param>
        public void SetEndTime(DateTime endTime, SearchComparison comparison)
        {
            //Drop the ticks below the millisecond
            EndTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, endTime.Second, endTime.Millisecond);
            // The new DateTime is created with DateTimeKind.Unspecified, so the original Kind is
            // not kept.
            EndTimeSearchComparison = comparison;
        }

        /// <summary>
        /// Set the starttime with a precision
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="comparison"></param>
        public void SetStartTime(DateTime startTime, SearchComparison comparison)
        {
            //Drop the ticks below the millisecond
            StartTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute,startTime.Second ,startTime.Millisecond);
            StartTimeSearchComparison = comparison;
        }

        /// <summary>
        /// Set a timeline fixed start-time and end-time.
        /// </summary>
        public void SetStartTimeRange(DateTime startTime, DateTime endTime)
        {
            SetStartTime(startTime, SearchComparison.Greater);
            // Sets the upper limit through the private overload, not a new start time.
            SetStartTimeRange(endTime, SearchComparison.Less);
        }

        /// <summary>
        /// Set a timeline start time, plus an exclusive upper time range.
        /// </summary>
        public void SetStartTimeRange(DateTime startTime, TimeSpan upTo)
        {
            SetStartTime(startTime, SearchComparison.Greater);
            // For example, a start of 10:00 with upTo of 5 minutes gives start times greater than
            // 10:00 and less than 10:05.
            SetStartTimeRange(startTime + upTo, SearchComparison.Less);
        }

        private void SetStartTimeRange(DateTime startTime, SearchComparison comparison)
        {
            //Drop the ticks below the millisecond
            StartTimeUpperLimit = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond);
            // The upper limit is cut to the millisecond, in the same way as the start and end
            // times.
            StartTimeUpperLimitSearchComparison = comparison;
        }
    }
}
