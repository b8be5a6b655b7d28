/*
 * Shows a notification bubble for one map object at a time, choosing its content from the
 * notification view builders registered in the workspace. Initialize must run first: it stores the
 * workspace and loads the builders in ascending Priority. Each Attach then takes the first builder
 * that supports the given fields or id. Attach positions the bubble next to the view, creates and
 * initializes the notification content, and shows it; only the id-based overload caches the
 * created view per builder for reuse. Refresh repositions the bubble, and Detach hides it, cleans
 * up its content and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Maps.Plugins;

namespace Lantedor.Platform.Maps.Controls
{
    public sealed class NotificationBubbleHost : BubbleHost
    {
        /// <summary>
        /// The map.
        /// </summary>
        private IMapInstance m_mapInstance;

        /// <summary>
        /// The workspace.
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// Views.
        /// </summary>
        private readonly Dictionary<MapNotificationViewerBuilder, IMapNotificationView> m_views = new Dictionary<MapNotificationViewerBuilder, IMapNotificationView>();

        public Boolean IsInUse
        {
            // True from any Attach until Detach, because every Attach sets View before looking for
            // a builder, even when no builder matches.
            get
            {
                return View != null;
            }
        }

        /// <inheritdoc />
        public IMapObjectView View { get; private set; }

        /// <summary>
        /// Builder
        /// </summary>
        private readonly ObservableCollection<MapNotificationViewerBuilder> m_viewerBuilder = new ObservableCollection<MapNotificationViewerBuilder>();
        #region Constructor
        public NotificationBubbleHost(MapBubbleControl bubble)
        {
            // The bubble comes from the caller, but Detach disposes it.
            Bubble = bubble;
        }
        #endregion Constructor

        #region Attach Methods
        /// <inheritdoc />
        public Boolean Attach(IMapObjectView view, FieldsCollection fields, IMapHost mapHost)
        {
            View = view;
            m_mapInstance = mapHost;
            var builder = GetBuilder(fields);
            if (builder != null)
            {
                // The bubble is positioned before the content exists; a null view from the builder
                // then makes Attach return false without showing anything.
                AttachBubble(view, mapHost);
                var notification = builder.CreateView(view, mapHost);
                if (notification == null)
                {
                    return false;
                }
                
                notification.Initialize(m_workspace, view, mapHost);
                // Content is shown only when the view is a FrameworkElement; otherwise the method
                // still returns true because a builder matched.
                if (notification is FrameworkElement)
                {
                    notification.Update(fields, view);
                    Bubble.BubbleContent = (FrameworkElement)notification;
                    Bubble.Show(notification.AutoHide);
                }
            }
            return builder != null;
        }

        /// <inheritdoc />
        public Boolean Attach(IMapObjectView view, Guid id, IMapHost mapHost)
        {
            View = view;
            m_mapInstance = mapHost;
            var builder = GetBuilder(id);
            if (builder != null)
            {
                AttachBubble(view, m_mapInstance);
                // A cached view skips creation and Initialize, and only Update(id) runs again on
                // it.
                if (!m_views.TryGetValue(builder, out var notification))
                {
                    notification = builder.CreateView(view, mapHost);
                    if (notification == null)
                    {
                        return false;
                    }
                    
                    notification.Initialize(m_workspace, view, mapHost);
                    m_views.Add(builder, notification);
                }
                
                if (notification is FrameworkElement)
                {
                    notification.Update(id);
                    Bubble.BubbleContent = (FrameworkElement)notification;
                    Bubble.Show(notification.AutoHide);
                }
            }
            return builder != null;
        }

        /// <inheritdoc />
        public void Attach(IMapObjectView view, IMapInstance mapInstance, FrameworkElement content)
        {
            View = view;
            AttachBubble(view, mapInstance);
            m_mapInstance = mapInstance;
            Bubble.BubbleContent = content;
            // Arbitrary content bypasses the builders and is always shown with auto-hide enabled.
            Bubble.Show(true);
        }
        #endregion

        #region public Methods

        /// <inheritdoc />
        public void Detach()
        {
            var bb = Bubble;
            if (bb != null)
            {
                bb.Hide();
                (bb.BubbleContent as IMapNotificationView)?.Cleanup();
                bb.BubbleContent = null;
                bb.Dispose();
            }
            View = null;
        }

        /// <inheritdoc />
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            InitializeBuilders();
        }
        
        /// <inheritdoc />
        public void Refresh()
        {
            // Passing nulls keeps the stored map and view and only re-runs the positioning.
            Refresh(null, null);
        }
        
        /// <inheritdoc />
        public void Refresh(IMapInstance mapInstance, IMapObjectView view)
        {
            if (mapInstance != null)
            {
                m_mapInstance = mapInstance;
            }

            if (view != null)
            {
                View = view;
            }

            // Does nothing before the first Attach, or after Detach clears View.
            if (m_mapInstance != null && View != null)
            {
                AttachBubble(View, m_mapInstance);
            }
        }

        #endregion
        #region private Methods

        /// <summary>
        /// Initializes the builders.
        /// </summary>
        private void InitializeBuilders()
        {
            // Takes the components registered under the MapNotificationViewBuilder key, keeping
            // only MapNotificationViewerBuilder instances.
            foreach (MapNotificationViewerBuilder builder in m_workspace.Components[Components.MapNotificationViewBuilder].OfType<MapNotificationViewerBuilder>().OrderBy(b => b.Priority))
            {
                m_viewerBuilder.Add(builder);
            }
        }

        private void AttachBubble(IMapObjectView view, IMapInstance mapInstance)
        {
            // Shapes attach to the view itself: polygons at RightBottom, other shapes at Right.
            if (view is ShapeItem)
            {
                Bubble.Position = view is PolygonShapeItem ? Lantedor.Windows.Controls.BubblePosition.RightBottom : Lantedor.Windows.Controls.BubblePosition.Right;
                Bubble.Attach(mapInstance, view);
                return;
            }

            Size size;
            // Other views are attached at their Location, sized either from MapsHelper or from
            // their own bounds.
            if (view.UseDefaultBounds)
            {
                size = MapsHelper.GetMapObjectViewRealSize(view);
                Bubble.Attach(mapInstance, view.Location, size.Width, size.Height);
                return;
            }

            var bounds = view.GetBounds();
            Bubble.Attach(mapInstance, view.Location, bounds.Width, bounds.Height);
        }

        private MapNotificationViewerBuilder GetBuilder(FieldsCollection fields)
        {
            // Returns null when no builder supports the input; the Attach overloads then return
            // false.
            return m_viewerBuilder.FirstOrDefault(builder => builder.IsSupported(fields));
        }

        private MapNotificationViewerBuilder GetBuilder(Guid id)
        {
            return m_viewerBuilder.FirstOrDefault(builder => builder.IsSupported(id));
        }

        #endregion private Methods
    }

}
