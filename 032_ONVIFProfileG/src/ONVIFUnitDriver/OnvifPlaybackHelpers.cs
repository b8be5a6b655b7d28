/*
 * Formats times for playback requests and tests whether recording sequences or tracks overlap a
 * search session's time window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ONVIFProfileG.Playback;
using OnvifServicesLatest;

namespace ONVIFUnitDriver
{
    public static class OnvifPlaybackHelpers
    {
        public static string ConvertDateTimeToOmnicastPlaybackFormat(DateTime time)
        {
            return time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fff");
        }

        public static bool PartOf(this RecordingSequence sequence, DateTime startTime, DateTime endTime)
        {
            return DateTimeTouchRange(sequence.Start, sequence.End, startTime, endTime);
        }

        public static bool PartOf(this TrackInformation track, DateTime startTime, DateTime endTime)
        {
            return DateTimeTouchRange(track.DataFrom, track.DataTo, startTime, endTime);
        }

        static bool DateTimeTouchRange(DateTime startTime, DateTime endTime, DateTime rangeStartTime, DateTime rangeEndTime)
        {
            // Needs a non-empty interval and strict overlap, so shared endpoints don't count. For
            // example, sequence 10–20 against range 20–30 tests 20 > 20 and returns false.
            return startTime < endTime && startTime < rangeEndTime && endTime > rangeStartTime;
        }

        public static RecordingSequence GetFirstRecordingInRange(IEnumerable<RecordingSequence> sequences, SearchSession session)
        {
            // Takes the first overlapping sequence in enumeration order. ResultSent is set only on
            // a match and is left unchanged when null is returned.
            RecordingSequence sequence = sequences.FirstOrDefault(sequenceLambda => sequenceLambda.PartOf(session.StartTime, session.EndTime));
            if (sequence != null)
                session.ResultSent = true;
            return sequence;
        }
    }
}
