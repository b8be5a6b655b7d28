using System;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement
{
    /// <summary>
    ///     Represents a start and a stop boundary of a queue of archived data. Both the 
    ///     <see cref="IDateTimeRange.StartTime"/>  nor the <see cref="IDateTimeRange.EndTime"/>
    ///     are inclusive in the temporal range (i.e. its inclusive boundaries)
    /// </summary>
    [DataContract]
    public class PrecisionDateTimeRange : 
        DateTimeRange, 
        IEquatable<IPrecisionDateTimeRange>,
        IPrecisionDateTimeRange
    {
        /// <summary>
        ///     Gets or sets the start rtp timestamp.
        /// </summary>
        [DataMember]
        public uint? StartRtpTimestamp { get; set; }

        /// <summary>
        ///     Gets or sets the stop rtp timestamp.
        /// </summary>
        [DataMember]
        public uint? StopRtpTimestamp { get; set; }

        /// <summary>
        ///     Initializes a new instance of the class with some start boundary and stop boundary.
        ///     <para/>
        ///     <para/>
        ///     It is possible to create an instance with a <paramref name="stopTime"/> lower than 
        ///     the <paramref name="startTime"/>; the corresponding boundaries will then be swapped.
        /// </summary>
        public PrecisionDateTimeRange(DateTime startTime, uint? rtpStart, DateTime stopTime, uint? rtpStop) :
            this(startTime, rtpStart, stopTime, rtpStop, true)
        {
            
        }

        /// <summary>
        ///     Initializes a new instance of the class with some start boundary and stop boundary
        /// </summary>
        /// <param name="startTime"> 
        ///     Lowest date time unit of the time range.
        /// </param>
        /// <param name="rtpStart">
        ///     Lowest rtp timestamp unit of the time range.
        /// </param>
        /// <param name="stopTime"> 
        ///     Highest date time unit of the time range.
        /// </param>
        /// <param name="rtpStop"> 
        ///     Highest rtp timestamp unit of the time range.
        /// </param>
        /// <param name="swapIfInversed">
        ///     Some implementations might want to swap the output if the <paramref name="startTime"/> is higher than <paramref name="stopTime"/>; 
        ///     others might instead throw an <see cref="ArgumentException"/> (<paramref name="swapIfInversed"/> is <c>false</c>); to be more precise, this 
        ///     parameter indicates the behavior of the instance when <paramref name="startTime"/> is latter than <paramref name="stopTime"/>. There is
        ///     not right or wrong implementation, this parameter purpose is to allow both behaviors.
        /// </param>
        /// <exception cref="ArgumentException">
        ///     <para>The boundaries cannot be inversed: <paramref name="startTime"/> must be lower or equal to <paramref name="stopTime"/></para>
        ///     <b>Note:</b> The exception is thrown only when <paramref name="swapIfInversed"/> is <code>false</code>; otherwise, they're swapped as described.
        /// </exception>
        public PrecisionDateTimeRange(DateTime startTime, uint? rtpStart, DateTime stopTime, uint? rtpStop, bool swapIfInversed )
        {
            // A MinValue stop time is exempt from the inversion check, so a range with an open end
            // given as MinValue keeps its order and is neither swapped nor rejected.
            if(startTime > stopTime && stopTime != DateTime.MinValue)
            {
                if(!swapIfInversed)
                    throw new ArgumentException($"Start time ({startTime}) is higher than stop time ({stopTime})", nameof(startTime));

                //Swap
                var t = stopTime;
                stopTime = startTime;
                startTime = t;
                var r = rtpStop;
                rtpStop = rtpStart;
                rtpStart = r;
            }

            // A MinValue start means an unbounded start, so an RTP stamp there would be
            // meaningless and is dropped.
            if (startTime == DateTime.MinValue)
            {
                rtpStart = null;
            }

            // Likewise a MaxValue stop is unbounded and carries no RTP stamp.
            if (stopTime == DateTime.MaxValue)
            {
                rtpStop = null;
            }

            // Fields are written directly so the base setters' own checks are not run a second
            // time on already ordered values.
            m_startTime = startTime;
            m_endTime = stopTime;
            StartRtpTimestamp = rtpStart;
            StopRtpTimestamp = rtpStop;
        }

        /// <summary>
        ///     Initializes a new instance of the class with some start boundary and stop boundary. Enforces the standard
        ///     behavior: swap if inversed.
        /// </summary>
        public PrecisionDateTimeRange(DateTime startTime, DateTime stopTime) : 
            this(startTime, null, stopTime, null)
        {

        }

        /// <summary>
        ///     Creates a default time range (start and end == 0)
        /// </summary>
        public PrecisionDateTimeRange() 
        {
            // Both times keep their field defaults, DateTime.MinValue, with no RTP stamps.
            StartRtpTimestamp = null;
            StopRtpTimestamp = null;
        }

        /// <summary>
        ///     Copies the range <see cref="IDateTimeRange.StartTime"/> ( this.StartTime = input.StartTime ) and 
        ///     <see cref="IDateTimeRange.EndTime"/> ( this.EndTime = input.EndTime ); followed by a 
        ///     swap if inversed.
        /// </summary>
        /// <param name="precisionDateTimeRange">The input range to copy</param>
        public PrecisionDateTimeRange(PrecisionDateTimeRange precisionDateTimeRange) : this(precisionDateTimeRange, true)
        {
        }

        /// <summary>
        ///     Copies the range <see cref="IDateTimeRange.StartTime"/> and 
        ///     <see cref="IDateTimeRange.EndTime"/>; followed by a custom 
        ///     swap strategy
        /// </summary>
        
        public PrecisionDateTimeRange(PrecisionDateTimeRange precisionDateTimeRange, bool swapIfInversed)
        {
            // RTP stamps are copied as they are, even when the times are swapped by the setters
            // below.
            StartRtpTimestamp = precisionDateTimeRange.StartRtpTimestamp;
            StopRtpTimestamp = precisionDateTimeRange.StopRtpTimestamp;

            if (swapIfInversed)
            {
                // Going through the property setters lets the base class apply its
                // swap-if-inversed handling.
                StartTime = precisionDateTimeRange.StartTime;
                EndTime = precisionDateTimeRange.EndTime;
            }
            else
            {
                // Direct field writes keep the times exactly as in the source, even if inverted.
                m_startTime = precisionDateTimeRange.StartTime;
                m_endTime = precisionDateTimeRange.EndTime;
            }
        }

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
        public int CompareTo(IPrecisionDateTimeRange other)
        {
            // Only the start time is compared; ranges with equal starts but different ends or RTP
            // stamps compare as 0. Throws on a null argument.
            return StartTime.CompareTo(other.StartTime);
        }

        public bool Equals(IPrecisionDateTimeRange other)
        {
            if (other == null)
            {
                return false;
            }

            // A range without RTP stamps equals another only if that one also has none, since null
            // compares equal only to null.
            return base.Equals(other) && StartRtpTimestamp == other.StartRtpTimestamp && StopRtpTimestamp == other.StopRtpTimestamp;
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
            // Hashes the same four values Equals compares; a null RTP stamp hashes to 0.
            return StartTime.GetHashCode() ^ EndTime.GetHashCode() ^ StartRtpTimestamp.GetHashCode() ^ StopRtpTimestamp.GetHashCode();
        }

        /// <summary>
        ///     Creates a string representation corresponding to the instance
        /// </summary>
        /// <returns>text output</returns>
        public override string ToString()
        {
            return StartTime.ToString("dd/MM/yyyy HH:mm:ss.ffff")
                   + (StartRtpTimestamp.HasValue ? $" (RTP: {StartRtpTimestamp.Value})" : "")
                   + " -> "
                   + EndTime.ToString("dd/MM/yyyy HH:mm:ss.ffff")
                   + (StopRtpTimestamp.HasValue ? $" (RTP: {StopRtpTimestamp.Value})" : "");
        }
    }
}
