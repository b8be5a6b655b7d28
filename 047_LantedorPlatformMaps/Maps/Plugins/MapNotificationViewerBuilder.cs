// Written from its subclasses (039's door and people-count builders) and caller
// (NotificationBubbleHost, which lists the components of the MapNotificationViewBuilder category):
// a component that shows events or entity states in a map bubble.
using System;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Plugins
{
    public abstract class MapNotificationViewerBuilder : ComponentBase
    {
        public sealed override Guid Type
        {
            get { return Components.MapNotificationViewBuilder; }
        }

        /// <summary>Lower priorities are asked first.</summary>
        public virtual int Priority
        {
            get { return 0; }
        }

        public abstract IMapNotificationView CreateView(IMapObjectView mapObjectView, IMapHost mapHost);

        /// <summary>Whether the builder shows an event with these fields.</summary>
        public virtual bool IsSupported(FieldsCollection fields)
        {
            return false;
        }

        /// <summary>Whether the builder shows the state of this entity.</summary>
        public virtual bool IsSupported(Guid id)
        {
            return false;
        }

        /// <summary>The line an event makes in an event list; null when the builder makes none.</summary>
        public virtual MapEventItem CreateEventView(FieldsCollection fields)
        {
            return null;
        }
    }
}
