// Written from its implementer (MapHost) and callers (map items, menu items, bubbles, the field-of-view
// adorner, the diagnostic control, 039's notification viewers): the map viewer an item is shown in.
// Only the members called through this interface whose types stand so far.
using System;
using System.Collections.Generic;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapHost : IMapInstance
    {
        event EventHandler<GuidsEventArgs> SelectionChanged;

        Guid MapId { get; set; }

        IMapEngine MapEngine { get; }

        bool IsMonitoring { get; }

        LatLngRectangle ViewArea { get; }

        Coordinate Center { get; }

        double Zoom { get; }

        bool RequestedNavigationFromMapItem { get; set; }

        IBOMap GetMap();

        IList<IMapObjectView> GetViews();

        double GetScaleFactor(double latitude);

        void SelectItem(IMapObjectView item);

        void DisplayTile(IMapObjectView item, ITileContentGroup content, bool force = false);

        void HideTile(IMapObjectView view, bool shouldKeepBubblesOpen = false);

        void HideNotification(IMapObjectView view);

        bool HasNotification(IMapObjectView view);

        bool HasAlarmNotification(IMapObjectView view);

        bool AreEventsHidden(IMapObjectView view);

        void ZoomOnEntity(Guid entityId, FieldsCollection fields);

        IMapMonitoring Monitoring { get; }

        void DisplayEntity(Guid entityId);

        void DisplayEntities(IList<Guid> entities);

        void DisplayNotification(IMapObjectView view, Guid id, bool force = false);

        void DisplayContent(IMapObjectView view, System.Windows.FrameworkElement content, bool force = false);

        bool HasTile(IMapObjectView view);

        void HideEvents(IMapObjectView view);

        void ShowEvents(IMapObjectView view);

        void UpdateEntityMonitorFilter();
    }
}
