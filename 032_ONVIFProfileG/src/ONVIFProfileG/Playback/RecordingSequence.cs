/*
 * Holds one recorded span of a track, named by its recording and track tokens, whose Start and End
 * setters also raise StartTimeIsSet and EndTimeIsSet so callers can tell an assigned time from the
 * default DateTime.
 */
using System;

namespace ONVIFProfileG.Playback
{
    public class RecordingSequence
    {
        private DateTime m_startTime;
        private DateTime m_endTime;

        public RecordingSequence(string recordingToken, string trackToken)
        {
            RecordingToken = recordingToken;
            TrackToken = trackToken;
            // The URI starts empty and is never filled in here.
            RecordingStreamUri = string.Empty;
            StartTimeIsSet = false;
        }

        public string TrackToken { get; set; }

        public string RecordingToken { get; set; }

        public string RecordingStreamUri { get; set; }

        /// <summary>
        /// Only the Start setter raises this flag, and nothing clears it afterwards.
        /// </summary>
        public bool StartTimeIsSet { get; private set; }

        public DateTime Start
        {
            get
            {
                return m_startTime;
            }

            set
            {
                m_startTime = value;

                StartTimeIsSet = true;
            }
        }

        public bool EndTimeIsSet { get; private set; }

        public DateTime End
        {
            get
            {
                return m_endTime;
            }

            set
            {
                m_endTime = value;

                EndTimeIsSet = true;
            }
        }
    }
}
