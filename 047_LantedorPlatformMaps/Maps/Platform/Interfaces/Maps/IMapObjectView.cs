// Written from its callers (MapObject.CreateView, MapHost, the bubbles, smart-click, the field-of-view
// adorner) and implementer (MapItem): the view of a map object on a map.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectView
    {
        Visibility Visibility { get; set; }

        double ActualHeight { get; }

        double ActualWidth { get; }

        Coordinate Location { get; }

        /// <summary>Whether the bubbles of the view take the default real size rather than its bounds.</summary>
        bool UseDefaultBounds { get; }

        /// <summary>The map object's id.</summary>
        Guid Id { get; }

        /// <summary>The view's own id.</summary>
        Guid UniqueId { get; }

        Guid LayerId { get; }

        IMapObject MapObject { get; }

        IMapEngine MapEngine { get; }

        /// <summary>Where the view goes in the engine's control, in pixels.</summary>
        Rect DesiredPosition { get; }

        bool InViewArea { get; }

        bool IsSelected { get; set; }

        Rect GetBounds();

        void Initialize(IWorkspace workspace, IMapInstance mapInstance);

        /// <summary>Redraws the parts of the view that the flags name.</summary>
        void Invalidate(MapObjectValidFlags flags, bool isLocalUpdate);

        void Reposition(IMapEngine mapEngine);

        bool IsUpdateRequired(EventUpdateData updateData);

        void Update(EventUpdateData updateData);

        void HideNotification();

        void HideAllNotification();
    }
}
