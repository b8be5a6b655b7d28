// The recording request types IArchiver takes, written from IArchiver and ArchiverManager (RecordingInitiator, which
// 054's client names too, is in common/Lantedor.Common).
using System;

namespace Lantedor.Archiver.Entities.Entities
{
    /// <summary>A quality boost of a camera's recording: on or off, for how long.</summary>
    [Serializable]
    public class BoostQuality
    {
        public bool Enabled { get; set; }
        public TimeSpan Duration { get; set; }
    }

    /// <summary>A command to an edge trickling transfer of an encoder.</summary>
    [Serializable]
    public class TricklingAction
    {
        public Guid EncoderId { get; set; }
        public bool Start { get; set; }
    }

    /// <summary>An edge transfer group's trickling, started or stopped (the agent's debug command sends it).</summary>
    [Serializable]
    public class EdgeTransferAction : TricklingAction
    {
        public Guid TransferGroupId { get; set; }

        public bool RequestToStop
        {
            get { return !Start; }
            set { Start = !value; }
        }
    }
}
