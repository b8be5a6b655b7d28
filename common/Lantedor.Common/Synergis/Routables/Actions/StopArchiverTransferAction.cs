// Written from its callers in 054 (the archive transfer service stops a transfer group's transfer on
// the archiver roles that own it).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class StopArchiverTransferAction : Lantedor.Synergis.Routables.Actions.Action
    {
        public Guid TransferGroupId { get; set; }
        public ArchiverTransferType TransferType { get; set; }
        /// <summary>The roles the action is sent to.</summary>
        public List<Guid> Recipients { get; } = new List<Guid>();
    }
}
