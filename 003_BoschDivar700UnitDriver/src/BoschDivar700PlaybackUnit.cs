using System;
using GalbeTro;

namespace BoschDivar700UnitDriver
{
    // This class holds the details of a playback stream request and the depacketizer that receives it.
    internal class BoschDivar700PlaybackUnit
    {
        /// <summary>
        /// MakeRequest returns null while this is unset, so assign it before building a request.
        /// </summary>
        public Depacketizer PlaybackDepacketizer { get; set; }

        public DateTime StartTime { get; set; }
        public bool ReverseFlag {get; set;}
        public bool KeyFrameOnlyFlag {get; set;}
        /// <summary>
        /// Zero-based bit index used by StreamMap. It must stay within 0 to 31, because a C# shift
        /// by 32 wraps to bit 0.
        /// </summary>
        public int CamNumber { get; set; }

        // Stream Map value is used by unit to select cams, it is calculated on the fly
        public UInt32 StreamMap { get { return ((UInt32)1) << CamNumber;} }

        /// <summary>
        /// Only stored here. MakeRequest does not read it.
        /// </summary>
        public bool Paused { get; set; }

        /// <summary>
        /// Formats the playback open command arguments.
        /// </summary>
        /// <returns> The command arguments, or null when there is no depacketizer.</returns>
        public string[] MakeRequest()
        {
            // Stays null when there is no depacketizer. Callers must check for null before
            // sending.
            string[] commands = null;

            if (PlaybackDepacketizer != null)
            {
                // The order of the arguments is fixed: job id, stream map, start time,
                // key-frame-only flag, reverse flag.
                commands = new string[5];
                commands[0] = PlaybackDepacketizer.JobId;
                // This is a decimal bitmask. For example, CamNumber 2 gives "4".
                commands[1] = StreamMap.ToString();
                // The recorder expects UTC. A Local or Unspecified StartTime is shifted by the
                // machine's offset first.
                commands[2] = BoschDivar700MsgHelpers.ConvertDateTimeToUnitPlaybackFormat(StartTime.ToUniversalTime());
                commands[3] = (KeyFrameOnlyFlag ? "1" : "0");
                commands[4] = (ReverseFlag ? "1" : "0");
            }

            return commands;
        }
    }
}
