// Written from its callers (039's door builder, MapNotificationViewerBuilder.CreateEventView): one
// event shown in a map's event list.
using System;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Plugins
{
    public class MapEventItem
    {
        public MapEventItem(FieldsCollection fields)
        {
            Fields = fields;
        }

        /// <summary>The event's fields as received.</summary>
        public FieldsCollection Fields { get; private set; }

        public Guid EntityId { get; set; }

        public string Name { get; set; }

        /// <summary>The name of the entity that raised the event.</summary>
        public string Source { get; set; }

        public EventType EventType { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>The event's colour as text (#AARRGGBB).</summary>
        public string Color { get; set; }

        public ImageSource Image { get; set; }
    }
}
