// Written from its callers (047's shapes, alarm helper and map host; 054's analog monitor controller): an alarm entity.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An alarm, an entity of the Directory: its colour, the entities attached to it and its recipients.</summary>
    public interface IBOAlarm : IBOEntity
    {
        Color AlarmColor { get; }

        List<Guid> AttachedEntities { get; }

        List<AlarmRecipient> Recipients { get; }

        /// <summary>How the alarm's video shows when it comes in (054's tile video preview).</summary>
        Lantedor.Synergis.Common.Config.Enumerations.AlarmVideoMode DefaultVideoMode { get; }

        Lantedor.Synergis.Common.Config.Enumerations.TileVideoPreviewInfo TileVideoPreviewInfo { get; }
    }

    /// <summary>A user or user group the alarm is sent to.</summary>
    public class AlarmRecipient
    {
        public Guid User { get; set; }
    }
}
