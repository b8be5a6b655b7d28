/*
 * Carries the end time of the file being read and the sequence id that file was added under, when
 * FileStreamManager raises NearEndReached.
 */
namespace GarvoNo.Sdk.Playback
{
    using System;

    internal sealed class FileStreamNearEndReached : EventArgs
    {
        #region Constructors

        public FileStreamNearEndReached(DateTime endTime, int sequenceId)
        {
            EndTime = endTime;
            SequenceId = sequenceId;
        }

        #endregion

        #region Public Properties

        public DateTime EndTime { get; private set; }

        public int SequenceId { get; private set; }

        #endregion
    }
}
