/*
 * Collects time ranges into one block whose total reach is capped by a maximum duration, counted
 * from the start of the first range added. Callers add ranges through AddSequence, which clips
 * each range to the cap and returns zero once the block is full. Sequences exposes the live list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Utils;

namespace Lantedor.Archiver.ArchiveGeneration
{
    /// <summary>
    /// Container class of a block of video during an ArchiveGeneration
    /// </summary>
    internal class ArchiveBlock
    {
        private readonly TimeSpan m_maximumBlockDuration;

        private readonly List<DateTimeRange> m_sequences;



        public List<DateTimeRange> Sequences
        {
            get
            {
                return m_sequences;
            }
        }


        public ArchiveBlock( TimeSpan maximumBlockDuration )
        {
            m_maximumBlockDuration = maximumBlockDuration;
            m_sequences = new List<DateTimeRange>();
        }



        /// <summary>
        /// Once the range's start is a full maximum duration past the first range's start, the
        /// range is refused and zero is returned with nothing added. Otherwise its end is clipped
        /// to that limit. Example with a one-hour maximum and a first range starting at 10:00:
        /// adding 10:40–11:20 stores 10:40–11:00 and returns the span of that clipped range, while
        /// a range starting at 11:00 is refused.
        /// </summary>
        public TimeSpan AddSequence( DateTimeRange sequence )
        {
            if ( IsFull(sequence.StartTime) )
            {
                return TimeSpan.Zero;
            }

            var startTime = sequence.StartTime;
            var blockStartTime = ( Sequences.Any() ? Sequences.First().StartTime : startTime );
            var blockEndTime   = blockStartTime + m_maximumBlockDuration;

            var endTime = ( sequence.EndTime > blockEndTime ? blockEndTime : sequence.EndTime );

            var newSequence = new DateTimeRange( startTime, endTime );

            Sequences.Add( newSequence );

            return newSequence.SpanBetweenBoundaries;
        }



        public bool IsEmpty()
        {
            return ! Sequences.Any();
        }



        /// <summary>
        /// Pairs the first range's start with the last added range's end, so the text is meaningful
        /// only if ranges were added in time order.
        /// </summary>
        public override string ToString()
        {
            if (Sequences.Any())
            {
                return string.Format( "From {0} to {1} : {2} sequences.", Sequences.First().StartTime.ToLogTime(), Sequences.Last().EndTime.ToLogTime(), Sequences.Count );
            }

            return "No sequences";
        }



        private bool IsFull(DateTime starting)
        {
            return Sequences.Any() && starting - Sequences.First().StartTime >= m_maximumBlockDuration;
        }
    }
}
