/*
 * Holds the working state of one sequence-list query: a fixed 4096-byte byte buffer with a used
 * count and alignment offset, the stream being read, start and current times, bytes still to read,
 * a sequence number, session, entity, unit, job and query-context identifiers, a callback, a
 * cancel flag and a timeline granularity. Apart from the constructor, every member only stores or
 * returns a value, so whoever reads the stream and fills the buffer does all the filling,
 * advancing and checking. Callers share the public lock when several threads touch one instance.
 */
using System;
using System.Threading;
using System.IO;


using GalbeTro;
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    /// <summary>
    /// Internal, so only code in the same assembly can create or read this state.
    /// </summary>
    internal class BoschDivar700SequenceList
    {
        /// <summary>
        /// Created with the no-recursion policy, so a thread that already holds this lock and tries
        /// to take it again gets an exception instead of nesting.
        /// </summary>
        public readonly ReaderWriterLockSlim SequenceQueryLock;        
        /// <summary>
        /// Only the array reference is readonly; its bytes stay writable through Buffer, and its
        /// length stays 4096 for the object's life.
        /// </summary>
        private readonly byte[] m_buffer;
        /// <summary>
        /// Nothing here keeps this count between 0 and the buffer length; callers must do so before
        /// indexing Buffer with it.
        /// </summary>
        private int m_bufferUsed;
        private int m_alignmentOffset;
        private Stream m_sequenceStream;
        private DateTime m_openStartTime;
        private DateTime m_currentTime;
        /// <summary>
        /// Stored as given with no range check, so a negative value is kept unchanged.
        /// </summary>
        private int m_dataRemaining;
        private int m_sequenceNumber;
        private string m_sessionId;
        private string m_entityGuid;
        private string m_unitGuid;
        private IUnitDriverCallbacks m_callback;
        private bool m_canceled;
        private string m_jobId;
        private string m_queryContextId;
        private int m_timelineGranularity;

        /// <summary>
        /// Times the alignment unit of 4, this gives the buffer size: 1024 * 4 = 4096 bytes.
        /// </summary>
        public const int IterationSize = 1024;
        /// <summary>
        /// The two flag values are separate single bits, 0x01 and 0x40, so both can be set and
        /// tested in one flag word.
        /// </summary>
        public const uint VideoFlag = 1u;
        public const uint VideoLossFlag = 64u;
        /// <summary>
        /// For example, a 13-byte length rounded up to this unit becomes 16 bytes.
        /// </summary>
        public const int UnitSize = 4; // Round up all things to 32 bit boundaries

        /// <summary>
        /// Returns the same array on every call, so a write made by one caller is seen by every
        /// later reader.
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                return this.m_buffer;
            }
        }

        /// <summary>
        /// A new instance starts with this flag false, the default for a bool field.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return this.m_canceled;
            }
            set
            {
                this.m_canceled = true;
            }
        }

        public int BufferUsed
        {
            get
            {
                return this.m_bufferUsed;
            }
            set
            {
                this.m_bufferUsed = value;
            }
        }

        public int AlignmentOffset
        {
            get
            {
                return this.m_alignmentOffset;
            }
            set
            {
                this.m_alignmentOffset = value;
            }
        }

        public Stream SequenceStream
        {
            get
            {
                return this.m_sequenceStream;
            }
            set
            {
                this.m_sequenceStream = value;
            }
        }

        public DateTime OpenStartTime
        {
            get
            {
                return this.m_openStartTime;
            }
            set
            {
                this.m_openStartTime = value;
            }
        }

        public DateTime CurrentTime
        {
            get
            {
                return this.m_currentTime;
            }
            set
            {
                this.m_currentTime = value;
            }
        }

        public int DataRemaining
        {
            get
            {
                return this.m_dataRemaining;
            }
            set
            {
                this.m_dataRemaining = value;
            }
        }

        public int SequenceNumber
        {
            get
            {
                return this.m_sequenceNumber;
            }
            set
            {
                this.m_sequenceNumber = value;
            }
        }

        public string SessionId
        {
            get
            {
                return this.m_sessionId;
            }
            set
            {
                this.m_sessionId = value;
            }
        }

        public string EntityGuid
        {
            get
            {
                return this.m_entityGuid;
            }

            set
            {
                this.m_entityGuid = value;
            }
        }

        public string UnitGuid
        {
            get
            {
                return this.m_unitGuid;
            }

            set
            {
                this.m_unitGuid = value;
            }
        }

        public string QueryContextId
        {
            get
            {
                return this.m_queryContextId;
            }
            set
            {
                this.m_queryContextId = value;
            }
        }

        public IUnitDriverCallbacks Callback
        {
            get
            {
                return this.m_callback;
            }
            set
            {
                this.m_callback = value;
            }
        }

        public string JobId
        {
            get
            {

                return this.m_jobId;

            }

            set
            {

                this.m_jobId = value;

            }

        }

        public int TimelineGranularity
        {
            get
            {

                return this.m_timelineGranularity;

            }

            set
            {

                this.m_timelineGranularity = value;

            }

        }

        /// <summary>
        /// Sets up the two readonly members; every other field keeps its default (null, zero, false
        /// or DateTime.MinValue) until a caller sets it.
        /// </summary>
        public BoschDivar700SequenceList()
        {
            this.m_buffer = new byte[BoschDivar700SequenceList.IterationSize * 4];
            this.SequenceQueryLock = Locks.GetLockInstance(LockRecursionPolicy.NoRecursion); 
        }
    }
}
