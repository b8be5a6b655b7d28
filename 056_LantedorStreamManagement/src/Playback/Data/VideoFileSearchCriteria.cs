using System;
using System.Xml.Serialization;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A class used to search for events archived in FileManager database
    /// </summary>
    [XmlRoot("VideoFileSearchCriteria2")]
    public class VideoFileSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Gets or sets the end archive time to search.
        /// </summary>
        /// <value>The end time.</value>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the start archive time to search.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include the previous key-frame.
        /// </summary>
        /// <value>
        /// Value indicating whether to include the previous key-frame.
        /// </value>
        public bool IncludePreviousKeyFrame { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to filter the archive info by a lost condition.
        /// </summary>
        /// <value><c>null</c> to not filter the archive results, <c>true</c> to filter the archives results to only lost archives, and <c>false</c> to exclude lost archives from the results.</value>
        public bool? Lost { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to only include video files that
        /// are part of a sequence (usually LostOnly=true).
        /// </summary>
        /// <value>
        /// <c>true</c> if the SearchMode should be SequenceOnly otherwise it will be ArchiveAndSequence
        /// </value>
        [XmlIgnore]
        public bool ResumeDownload { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoFileSearchCriteria"/> class.
        /// </summary>
        public VideoFileSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null)
            : base(sourceColl,filter)
        {
            // The widest possible range, so unless it is narrowed every start time matches.
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MaxValue;
            IncludePreviousKeyFrame = true;
        }

        /// <summary>
        /// This constructor skips the defaults above, so deserialized criteria keep the values from
        /// the XML, or the CLR defaults when elements are missing.
        /// </summary>
        internal VideoFileSearchCriteria()
            : base(Guid.Empty, null)
        {
        }

        /// <summary>
        /// Sets the start time range.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        public void SetStartTimeRange(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return String.Format("Start:{0} End:{1} Asc:{2} Coll:{3} Filter:{4}", StartTime.ToLogTime(), EndTime.ToLogTime(), DateTimeAscending, SourceCollection, Filter);
        }

    }
}
