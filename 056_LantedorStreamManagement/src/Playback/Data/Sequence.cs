using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Class representing a continues group of archived files
    /// All archives within the same group, have a chronological order in their
    /// respective filenames.
    /// </summary>
    public class Sequence : ArchiverPersistenceData<Sequence>, IDateTimeRange, IComparable<IDateTimeRange>
    {
        /// <summary>
        /// This caches EndTime - StartTime. Both setters recompute it, so it stays current whenever
        /// either bound changes.
        /// </summary>
        private TimeSpan m_calculatedSpanSpan;
        private DateTime m_endBoundary;
        private DateTime m_startTime;

        #region Public Properties

        /// <summary>
        /// Gets or sets the time at which this sequence ends.
        /// </summary>
        /// <value>The end time.</value>
        public DateTime EndTime
        {
            get { return m_endBoundary; }
            set
            {
                m_endBoundary = value;
                CalculateTimeBetweenDates();
            }
        }

        public bool Legacy { get; set; }

        /// <summary>
        /// Gets the time between StartTime and End
        /// </summary>
        /// <value>The time span.</value>
        public TimeSpan SpanBetweenBoundaries
        {
            get
            {
                // Zero also means "not computed yet", so a sequence with equal bounds recomputes
                // the span on every read.
                if (m_calculatedSpanSpan == TimeSpan.Zero)
                    CalculateTimeBetweenDates();

                return m_calculatedSpanSpan;
            }
        }

        public Source UniqueSource { get; set; }

        #endregion

        public Sequence() { }

        /// <summary>
        /// Copies the field values. UniqueSource is shared by reference, not cloned.
        /// </summary>
        public Sequence(Sequence clone)
        {
            ArchiverGuid = clone.ArchiverGuid;
            DatabaseId = clone.DatabaseId;
            EndTime = clone.EndTime;
            SequenceSourceType = clone.SequenceSourceType;
            SourceGuid = clone.SourceGuid;
            StartTime = clone.StartTime;
            UniqueSource = clone.UniqueSource; ;
            Legacy = clone.Legacy;
            Encrypted = clone.Encrypted;
        }

        /// <summary>
        /// Searches this sequence for the time specified.
        /// </summary>
        /// <param name="dateTime">The date.</param>
        /// <returns></returns>
        public bool ContainsTime(DateTime dateTime)
        {
            // Both bounds are inclusive, so a time equal to StartTime or EndTime counts as
            // contained.
            return StartTime <= dateTime && EndTime >= dateTime;
        }

        /// <summary>
        /// Verify if the sequence contains completely the provided range.
        /// /// </summary>
        /// <param name="range">The range.</param>
        /// <returns></returns>
        public bool ContainsRange(IDateTimeRange range)
        {
            // Inclusive on both ends; a range with the same bounds as this sequence is contained.
            return StartTime <= range.StartTime && EndTime >= range.EndTime;
        }

        /// <summary>
        /// To the string.
        /// </summary>
        /// <param name="detailed">if set to <c>true</c> [detailed].</param>
        /// <returns></returns>
        public string ToString(bool detailed)
        {
            return !detailed ? ToString() : String.Format("{0}\r\nRange [{1} -> {2}]", UniqueSource, StartTime.ToLogTime(), EndTime.ToLogTime());
        }

        #region Private methods

        /// <summary>
        /// Gets or sets the time at which the sequence begins.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime
        {
            get { return m_startTime; }
            set
            {
                m_startTime = value;
                CalculateTimeBetweenDates();
            }
        }
        public bool Encrypted { get; set; }

        public SequenceSourceType SequenceSourceType { get; set; }


        private void CalculateTimeBetweenDates()
        {
            // Negative when EndTime is earlier than StartTime, for example while the first bound
            // is assigned before the second.
            m_calculatedSpanSpan = EndTime - StartTime;
        }

        #endregion

        #region IComparable<DateTimeRange> Members

        /// <summary>
        /// Orders by StartTime only, so sequences with the same start compare as 0 even if their
        /// ends differ.
        /// </summary>
        public int CompareTo(IDateTimeRange other)
        {
            return StartTime.CompareTo(other.StartTime);
        }

        public override int GetHashCode()
        {
            // Uses the same two bounds as Equals. Source, Encrypted and Legacy play no part in
            // equality.
            return StartTime.GetHashCode() ^ EndTime.GetHashCode();
        }

        public bool Equals(DateTimeRange other)
        {
            if (other == null)
                return false;

            return Equals((IDateTimeRange)other);
        }

        public bool Equals(IDateTimeRange other)
        {
            if (other == null)
                return false;

            return (StartTime == other.StartTime && EndTime == other.EndTime);
        }

        public override bool Equals(object obj)
        {
           // Any IDateTimeRange with the same bounds is equal, even one that is not a Sequence.
           return Equals(obj as IDateTimeRange);
        }

        #endregion

        #region IEquatable<Archive> Members

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("({0}) {1} --> {2} ", SequenceSourceType, StartTime.ToLogTime(), EndTime.ToLogTime());
        }

        /// <summary>
        /// Merges overlapping or touching sequences in start order and returns new copies, so the
        /// input list is left unchanged. An empty input returns an empty list.
        /// </summary>
        public static List<Sequence> Flatten(IList<Sequence> sequences)
        {
            if (sequences.Count == 0)
            {
                return new List<Sequence>();
            }

            // OrderBy is deferred, so the sort runs again on each enumeration; First and Skip(1)
            // each sort the list separately.
            var listClone = sequences.OrderBy(x => x.StartTime);
            var result = new List<Sequence>();

            var current = new Sequence(listClone.First());
            foreach (var seq in listClone.Skip(1))
            {
                // Touching counts as overlap: an end of 10:00 and a next start of 10:00 merge into
                // one.
                if (current.EndTime >= seq.StartTime)
                {
                    // Runs merge only when their Encrypted and Legacy flags both match.
                    if (current.Encrypted == seq.Encrypted && current.Legacy == seq.Legacy)
                    {
                        // Max keeps the longer end when the next run is wholly inside the current
                        // one.
                        current.EndTime = DateTimeHelper.Max(current.EndTime, seq.EndTime);
                    }
                    else
                    {
                        // When the flags differ, the current run is cut back to where the next one
                        // starts. Example: 10:00-11:00 followed by 10:30-12:00 with a different
                        // flag keeps 10:00-10:30.
                        current.EndTime = DateTimeHelper.Min(current.EndTime, seq.StartTime);
                        // A run cut down to zero or negative length is dropped.
                        if (current.EndTime > current.StartTime)
                            result.Add(current);

                        current = new Sequence(seq);
                    }

                }
                else
                {
                    result.Add(current);

                    current = new Sequence(seq);
                }
            }

            // The last run still open is never added inside the loop, so it is added here.
            result.Add(current);

            return result;
        }

        #endregion

        /// <summary>
        /// Fills in a missing UniqueSource after deserialization by building one from the single
        /// SourceGuid, and marks the sequence Legacy.
        /// </summary>
        protected override void RepairOnPostDeserialize()
        {
            if (UniqueSource == null)
            {
                var unknown = new Guid("11111111111111111111111111111111");
                UniqueSource = new Source()
                {
                    ArchiverGuid = unknown, // consisent with the Unknown archive
                    EncoderGuid = SourceGuid, // Legacy, one source
                    MediaTypeGuid = StreamingType.Legacy,
                    UsageGuid = StreamingType.Archiving,
                    OriginGuid = unknown,
                    OriginType = OriginType.Device,
                    SourceGuid = SourceGuid
                };
                Legacy = true;
            }

        }
    }
}
