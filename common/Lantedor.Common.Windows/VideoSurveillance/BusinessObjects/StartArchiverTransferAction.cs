// Written from its callers in 054 (the archive transfer service starts a transfer group's transfer on
// the archiver roles that own it).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class StartArchiverTransferAction : Lantedor.Synergis.Routables.Actions.Action
    {
        public Guid TransferGroupId { get; set; }
        public ArchiverTransferType TransferType { get; set; }
        /// <summary>The roles the action is sent to.</summary>
        public List<Guid> Recipients { get; } = new List<Guid>();
        /// <summary>The entities the transfer concerns (the sources for a backup, the destination archiver for trickling).</summary>
        public List<Guid> Entities { get; } = new List<Guid>();
        /// <summary>The cameras whose video is transferred.</summary>
        public List<Guid> Sources { get; } = new List<Guid>();
        /// <summary>The transfer group's configuration XML.</summary>
        public string Config { get; set; }
        /// <summary>The name the transfer is shown under.</summary>
        public string FriendlyName { get; set; }
    }
}
