// Written from its callers in 054 (the video analytics event) and 039 (the access-control and asset events): moved
// here from 054, where it stood empty, since both derive from it.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// The contents a tile shows for one event of a source entity: built from the event's type, source and time, or
    /// from its fields and the group of the source's contents.
    /// </summary>
    public abstract class EventContent : EntityContentGroup, IEventContent, ISourceContent
    {
        private IEntityContentGroup m_sourceContent;

        protected EventContent()
        {
        }

        protected EventContent(EventType eventType, Guid source, string sourceName, DateTime eventTime)
        {
            Type = eventType;
            Source = source;
            SourceName = sourceName;
            Time = eventTime;
            EntityGuid = source;
        }

        protected EventContent(FieldsCollection fields, IEntityContentGroup sourceContent)
            : base(fields)
        {
            m_sourceContent = sourceContent;
            if (sourceContent != null)
            {
                Source = sourceContent.EntityGuid;
                EntityGuid = sourceContent.EntityGuid;
            }
        }

        public event EventHandler SourceContentChanged;

        /// <summary>The entity the event came from.</summary>
        public Guid Source { get; set; }

        public IEntityContentGroup SourceContent
        {
            get { return m_sourceContent; }
            set
            {
                if (m_sourceContent != value)
                {
                    m_sourceContent = value;
                    SourceContentChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string SourceName { get; set; }

        public EventType Type { get; set; }

        public DateTime Time { get; set; }

        /// <summary>The name of the entity the event is about (a bookmark or an incident names it); the source's by default.</summary>
        public virtual string EntityName
        {
            get { return SourceName; }
        }

        /// <summary>Tells one event's contents from another: the source entity.</summary>
        public virtual object Key
        {
            get { return Source; }
        }

        /// <summary>The entities whose changes the content follows: its source.</summary>
        public virtual IList<Guid> GetMonitorableEntities()
        {
            return Source == Guid.Empty ? new List<Guid>() : new List<Guid> { Source };
        }

        /// <summary>The drill-downs the content offers; none by default.</summary>
        public virtual List<Lantedor.Epsilon.Common.Interfaces.Reporting.DrillDownDescriptor> ExtractDrillDowns()
        {
            return new List<Lantedor.Epsilon.Common.Interfaces.Reporting.DrillDownDescriptor>();
        }

        /// <summary>True when a change of the entities followed drops the event and reloads it; false by default.</summary>
        public virtual bool ShouldUpdateOnInvalidate(EventUpdateData eventUpdateData)
        {
            return false;
        }

        /// <summary>What an event's contents are saved as.</summary>
        [DataContract(Name = "EventContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        public class EventContentSerializationData : TileContentGroupSerializationData
        {
        }

        /// <summary>What an event's contents are dragged as.</summary>
        public class EventContentGroupSerializationDragDropData : TileContentGroupSerializationDragDropData
        {
        }
    }
}
