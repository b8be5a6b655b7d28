using System;
using System.Runtime.Serialization;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.StreamManagement
{
    /// <inheritdoc cref="IPrecisionDateTimeRange"/>
    /// <summary>
    /// A immutable version of a precision date/time range. This prevents modifying the contained range.
    /// </summary>
    [DataContract]
    public class ImmutablePrecisionDateTimeRange : IPrecisionDateTimeRange
    {
        /// <summary>
        /// Holds the wrapped range by reference, so changes made through any other reference to it
        /// show through this wrapper.
        /// </summary>
        private IPrecisionDateTimeRange m_precisionDateTimeRange;
        /// <summary>
        /// These private members carry the data through DataContract serialization; their setters
        /// write straight to the inner range, bypassing the public setters that throw.
        /// </summary>
        [DataMember] 
        private uint? SerializedStartRtpTimestamp { get => m_precisionDateTimeRange.StartRtpTimestamp; set => m_precisionDateTimeRange.StartRtpTimestamp = value; }
        [DataMember]
        private uint? SerializedStopRtpTimestamp { get => m_precisionDateTimeRange.StopRtpTimestamp; set => m_precisionDateTimeRange.StopRtpTimestamp = value; }
        [DataMember] 
        private DateTime SerializedStartTime { get => m_precisionDateTimeRange.StartTime; set => m_precisionDateTimeRange.StartTime = value; }
        [DataMember] 
        private DateTime SerializedEndTime { get => m_precisionDateTimeRange.EndTime; set => m_precisionDateTimeRange.EndTime = value; }


        /// <inheritdoc/>
        /// <exception cref="System.InvalidOperationException">Thrown on set</exception>
        public uint? StartRtpTimestamp
        {
            get => m_precisionDateTimeRange.StartRtpTimestamp;
            set
            {
                // The stack trace is logged so the caller that tried to change the range can be
                // found before the exception unwinds it.
                GlobalLogManager.GetClassLogger(typeof(ImmutablePrecisionDateTimeRange))
                    .TraceWarning(new TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));

                throw new InvalidOperationException();
            }
        }

        /// <inheritdoc/>
        /// <exception cref="System.InvalidOperationException">Thrown on set</exception>
        public uint? StopRtpTimestamp
        {
            get => m_precisionDateTimeRange.StopRtpTimestamp;
            set
            {
                GlobalLogManager.GetClassLogger(typeof(ImmutablePrecisionDateTimeRange))
                    .TraceWarning(new TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));
                throw new InvalidOperationException();
            }
        }

        #region IDateTimeRange

        /// <inheritdoc/>
        /// <exception cref="System.InvalidOperationException">Thrown on set</exception>
        public DateTime StartTime
        {
            get => m_precisionDateTimeRange.StartTime;
            set
            {
                GlobalLogManager.GetClassLogger(typeof(ImmutablePrecisionDateTimeRange))
                    .TraceWarning(new TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));
                throw new InvalidOperationException();
            }
        }

        /// <inheritdoc/>
        /// <exception cref="System.InvalidOperationException">Thrown on set</exception>
        public DateTime EndTime
        {
            get => m_precisionDateTimeRange.EndTime;
            set
            {
                GlobalLogManager.GetClassLogger(typeof(ImmutablePrecisionDateTimeRange)).TraceWarning(new TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));
                throw new InvalidOperationException();
            }
        }

        /// <inheritdoc/>
        public TimeSpan SpanBetweenBoundaries => m_precisionDateTimeRange.SpanBetweenBoundaries;

        /// <inheritdoc/>
        /// <param name="dateTime"></param>
        public bool ContainsTime(DateTime dateTime)
        {
            return m_precisionDateTimeRange.ContainsTime(dateTime);
        }

        /// <inheritdoc/>
        public bool ContainsRange(IDateTimeRange range)
        {
            return m_precisionDateTimeRange.ContainsRange(range);
        }

        /// <inheritdoc/>
        public string ToString(bool detailed)
        {
            return m_precisionDateTimeRange.ToString(detailed);
        }
        #endregion

        /// <summary>
        ///     Initializes a new instance of the class wrapping an empty range.
        /// </summary>
        public ImmutablePrecisionDateTimeRange()
        {
            // Without this, the serialization setters would have no inner range to write into.
            m_precisionDateTimeRange = new PrecisionDateTimeRange();
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            m_precisionDateTimeRange = new PrecisionDateTimeRange();
        }

        /// <summary>
        ///     Wraps the given range without copying it; the range is only exposed read-only.
        /// </summary>
        /// <param name="input">The input range to wrap</param>
        public ImmutablePrecisionDateTimeRange(IPrecisionDateTimeRange input)
        {
            // A null input is stored as is; every member then throws NullReferenceException on
            // first use.
            m_precisionDateTimeRange = input;
        }

        public int CompareTo(IPrecisionDateTimeRange other)
        {
            return m_precisionDateTimeRange.CompareTo(other);
        }

        public bool Equals(IPrecisionDateTimeRange other)
        {
            // Delegates to the inner range, so this wrapper equals a plain PrecisionDateTimeRange
            // holding the same values.
            return m_precisionDateTimeRange.Equals(other);
        }

        /// <summary>
        ///     Determines if an object equals another object. The verification is done only if the object is a 
        ///     precision time range.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as IPrecisionDateTimeRange);
        }

        /// <summary>
        ///     Calculates the hash code for the object
        /// </summary>
        /// <returns>A hash code for the object</returns>
        public override int GetHashCode()
        {
            // Same hash as the inner range, consistent with Equals delegating to it.
            return m_precisionDateTimeRange.GetHashCode();
        }


        #region IComparable<IDateTimeRange> Members

        /// <summary>
        ///     Defines the sort order for ranges, according to start time.
        /// </summary>
        /// <param name="other">The other <see cref="IDateTimeRange"/> against which to compare</param>
        /// <returns>
        ///     <list type="bullet">
        ///         <item><description>
        ///             <para>Less than zero if <b>this</b> <see cref="StartTime"/> is earlier than <paramref name="other"/>.</para>
        ///             <para>Zero if <b>this</b> <see cref="StartTime"/> is equal to <paramref name="other"/>.</para> 
        ///             <para>Greater than zero if <b>this</b> <see cref="StartTime"/> is latter than <paramref name="other"/>.</para> 
        ///         </description></item>
        ///     </list>
        /// </returns>
        public int CompareTo(IDateTimeRange other)
        {
            return m_precisionDateTimeRange.CompareTo(other);
        }

        #endregion

        /// <summary>
        ///     Creates a string representation corresponding to the instance
        /// </summary>
        /// <returns>text output</returns>
        public override string ToString()
        {
            return m_precisionDateTimeRange.ToString();
        }
    }
}
