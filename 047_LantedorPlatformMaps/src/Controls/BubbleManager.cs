/*
 * Tracks the bubbles opened over map views: interactive tile bubbles, each wrapping a pooled
 * TileBox, and animated notification bubbles. Initialize must run first, because new notification
 * hosts and new tile boxes are both set up with the stored workspace. The Assign methods return
 * the host already registered for a view or build and register a new one. The Detach methods run
 * the view's closing callbacks, unhook and reset each TileBox and return it to the pool, and can
 * first copy moved tiles into a per-map BubbleKeeper. TileBox drag, resize, pin, hover, open and
 * close events come back here to move bubbles or to show, highlight or hide camera ellipses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// Class representing a factory that creates and keeps track of all the bubbles that are currently opened.
    /// </summary>
    public sealed class BubbleManager : IDisposable
    {
        #region Variables

        /// <summary>
        /// One tile host per view. The handlers below find the host for a TileBox by scanning this
        /// dictionary's values, so each TileBox must belong to at most one entry.
        /// </summary>
        private readonly Dictionary<IMapObjectView, TileBubbleHost> m_tileBubbles = new Dictionary<IMapObjectView, TileBubbleHost>();
        /// <summary>
        /// One notification host per view. AssignNotificationBubble leaves this empty for any view
        /// that already has a tile.
        /// </summary>
        private readonly Dictionary<IMapObjectView, NotificationBubbleHost> m_notificationBubbles = new Dictionary<IMapObjectView, NotificationBubbleHost>();
        /// <summary>
        /// Recycled TileBox instances. The 16 is only the starting capacity, not a limit, and every
        /// access takes a lock on the queue.
        /// </summary>
        private readonly Queue<TileBox> m_tileBoxPool = new Queue<TileBox>(16);
        /// <summary>
        /// Cameras whose tile raised OpenRequested. Each camera is added at most once, and
        /// AdjustCameraEllipse() hides the ellipses of those that no longer have an open tile.
        /// </summary>
        private readonly List<Camera> m_camerasOnMap = new List<Camera>();
        private IWorkspace m_workspace;
        private IDatastoreProxy m_proxy;

        /// <summary>
        /// All the BubbleKeepers associated with this BubbleManager.
        /// </summary>
        public List<BubbleKeeper> BubbleKeeper = new List<BubbleKeeper>();

        #endregion

        #region Types and Delegates

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the tile is closed.
        /// </summary>
        public event EventHandler<IMapObjectView> TileClosed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the tile bubbles.
        /// </summary>
        /// <value>
        /// The tile bubbles.
        /// </value>
        public Dictionary<IMapObjectView, TileBubbleHost> TileBubbles
        {
            // Returns the live dictionary, not a copy, so changes made through it skip the
            // unhooking and pooling done by DetachTile.
            get
            {
                return m_tileBubbles;
            }
        }

        #endregion

        #region Constructors

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Stores the workspace that later CreateNotificationBubble and GetTileBoxFromPool pass
            // to the new objects. A null workspace fails at the next line when Proxy is read.
            m_workspace = workspace;
            m_proxy = workspace.Proxy;
        }

        /// <summary>
        /// Assigns notification bubble.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="container">The container.</param>
        /// <returns>The notification to view.</returns>
        public NotificationBubbleHost AssignNotificationBubble(IMapObjectView view, Canvas container)
        {
            // Only MapItem views get notifications; any other view gets null and nothing is
            // registered.
            if (view is MapItem == false)
            {
                return null;
            }

            // An open tile takes precedence: a view that already has a tile gets null instead of a
            // notification.
            if (m_tileBubbles.ContainsKey(view))
            {
                return null;
            }

            NotificationBubbleHost notificationBubbleHost;
            // Reuses the existing host so repeated calls for the same view never try to Add a
            // second entry, which would throw.
            if (!m_notificationBubbles.TryGetValue(view, out notificationBubbleHost))
            {
                notificationBubbleHost = this.CreateNotificationBubble(view, container);
            }

            return notificationBubbleHost;
        }

        private NotificationBubbleHost CreateNotificationBubble(IMapObjectView view, Canvas container)
        {
            // Polygon shapes get their bubble placed below and all other views to the right;
            // notifications animate, unlike tiles.
            var bubble = new MapBubbleControl(view, container)
            {
                Position = view is PolygonShapeItem ? BubblePosition.Bottom : BubblePosition.Right,
                IsAnimated = true
            };

            var tileBubbleHost = new NotificationBubbleHost(bubble);
            tileBubbleHost.Initialize(m_workspace);

            m_notificationBubbles.Add(view, tileBubbleHost);
            return tileBubbleHost;
        }

        /// <summary>
        /// Assigns the tile to a display area.
        /// </summary>
        /// <param name="view">The view we want to associate the tile to.</param>
        /// <param name="container">The container.</param>
        /// <returns>The tile bubble that can then be added to the map.</returns>
        public TileBubbleHost AssignTileBubble(IMapObjectView view, Canvas container)
        {
            // A null view returns null here, whereas Dictionary lookups elsewhere such as HasTile
            // would throw on a null key.
            if (view == null)
            {
                return null;
            }

            TileBubbleHost tileBubbleHost;
            if (!m_tileBubbles.TryGetValue(view, out tileBubbleHost))
            {
                tileBubbleHost = this.CreateTileBubble(view, container);
            }

            // OnTileOpened runs on every call, including when an existing host is reused, so the
            // callback may fire more than once for one open tile.
            var tileCallback = view as ITileMapObjectViewCallback;
            if (tileCallback != null)
            {
                tileCallback.OnTileOpened();
            }

            return tileBubbleHost;
        }

        private TileBubbleHost CreateTileBubble(IMapObjectView view, Canvas container)
        {
            var bubble = new MapBubbleControl(view, container)
            {
                Position = view is PolygonShapeItem ? BubblePosition.Bottom : BubblePosition.Right,
                IsAnimated = false
            };

            // A pooled box has already been through ResetSettings and had its handlers removed in
            // DetachTile, so it is reassociated and resubscribed here like a new one.
            var tileBox = this.GetTileBoxFromPool();
            tileBox.AssociateView(view);
            // These eight subscriptions mirror the removals in DetachTile; if a box went back to
            // the pool still subscribed, reusing it would attach each handler twice and each event
            // would be handled twice.
            tileBox.CloseRequested += OnTileBoxCloseRequested;
            tileBox.OpenRequested += OnTileBoxOpenRequested;
            tileBox.DragRequested += OnTileBoxMoveRequested;
            tileBox.DragEnded += OnTileBoxMoveEnded;
            tileBox.PinRequested += OnTileBoxPinRequested;
            tileBox.ResizeRequested += OnTileBoxResizingRequested;
            tileBox.MouseOverRequested += OnTileBoxMouseOverRequested;
            tileBox.MouseLeaveRequested += OnTileBoxMouseLeaveRequested;

            bubble.BubbleContent = tileBox;
            var camera = view as Camera;
            if (camera != null)
            {
                // The handlers close over this tileBox, so hovering the camera icon sets the
                // IsMouseOverCamera flag on this tile's box.
                camera.MouseEnter += CameraItemOnMouseEnter(tileBox);
                camera.MouseLeave += CameraItemOnMouseLeave(tileBox);
            }

            var tileBubbleHost = new TileBubbleHost(bubble, tileBox);
            // The host is registered only after the box and bubble are fully wired, so lookups by
            // TileBox find a complete entry.
            m_tileBubbles.Add(view, tileBubbleHost);

            return tileBubbleHost;
        }

        /// <summary>
        /// Creates a tile box that can be re-used.
        /// </summary>
        /// <returns></returns>
        public TileBox GetTileBoxFromPool()
        {
            // The lock covers only the check and dequeue; creating a new box happens outside it.
            lock (m_tileBoxPool)
            {
                if (m_tileBoxPool.Count > 0)
                {
                    return m_tileBoxPool.Dequeue();
                }
            }

            // When the pool is empty a new box is made and initialized with the current workspace,
            // which is null if Initialize has not run yet.
            var tileBox = new TileBox();
            tileBox.Initialize(m_workspace);
            return tileBox;
        }

        /// <summary>
        /// Returns a tile box to the pool.
        /// </summary>
        /// <param name="tileBox">The tile box that will be added to the pool.</param>
        public void PutTileBoxToPool(TileBox tileBox)
        {
            lock (m_tileBoxPool)
            {
                // The duplicate check runs only in debug builds and is a linear scan of the queue;
                // in release builds a box enqueued twice could be handed out to two tiles.
                Debug.Assert(m_tileBoxPool.Contains(tileBox) == false, "Re-inserting an already present box.");
                m_tileBoxPool.Enqueue(tileBox);
            }
        }

        /// <summary>
        /// Verifies whether a view has an associated tile in the map.
        /// </summary>
        /// <param name="view">The view we want to test on.</param>
        /// <returns>True if it has a tile, false otherwise.</returns>
        public bool HasTile(IMapObjectView view)
        {
            // Uses Dictionary.ContainsKey, so a null view throws ArgumentNullException.
            return m_tileBubbles.ContainsKey(view);
        }

        /// <summary>
        /// Verifies whether a view has an associated notification in the map.
        /// </summary>
        /// <param name="view">The view we want to test on.</param>
        /// <returns>True if it has a notification, false otherwise.</returns>
        public bool HasNotification(IMapObjectView view)
        {
            return m_notificationBubbles.ContainsKey(view);
        }

        /// <summary>
        /// True only when the view has a notification whose content is an IMapNotificationView with
        /// AutoHide false; no notification, or content of another type, gives false.
        /// </summary>
        public bool HasTopMostNotification(IMapObjectView view)
        {
            NotificationBubbleHost mapBubbleControl;
            if (m_notificationBubbles.TryGetValue(view, out mapBubbleControl))
            {
                var notificationView = mapBubbleControl.Bubble.BubbleContent as IMapNotificationView;
                if (notificationView != null)
                {
                    return notificationView.AutoHide == false;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the view has a notification whose content is an IMapNotificationView
        /// flagged as an alarm; every other case gives false.
        /// </summary>
        public bool HasAlarmNotification(IMapObjectView view)
        {
            NotificationBubbleHost mapBubbleControl;
            if (m_notificationBubbles.TryGetValue(view, out mapBubbleControl))
            {
                var notificationView = mapBubbleControl.Bubble.BubbleContent as IMapNotificationView;
                if (notificationView != null)
                {
                    return notificationView.IsAlarmNotification;
                }
            }

            return false;
        }

        /// <summary>
        /// This Method is called when the user mouse leaves the camera icon.
        /// </summary>
        /// <param name="tileBox">The tile box.</param>
        /// <returns>The event handler.</returns>
        private static MouseEventHandler CameraItemOnMouseLeave(TileBox tileBox)
        {
            // Ignores leave events from a Camera whose EntityId differs from the box's CameraId. A
            // sender that is not a Camera at all still clears the flag.
            return (sender, args) =>
            {
                var cameraItem = sender as Camera;
                if (cameraItem != null && tileBox.CameraId != cameraItem.EntityId)
                {
                    return;
                }

                tileBox.IsMouseOverCamera = false;
            };
        }

        /// <summary>
        /// This Method is called when the user mouse hovers the camera icon.
        /// </summary>
        /// <param name="tileBox">The tile box.</param>
        /// <returns>The event handler.</returns>
        private static MouseEventHandler CameraItemOnMouseEnter(TileBox tileBox)
        {
            // Same filter as the leave handler: a mismatched camera is ignored, and a non-Camera
            // sender still sets the flag.
            return (sender, args) =>
            {
                var cameraItem = sender as Camera;
                if (cameraItem != null && tileBox.CameraId != cameraItem.EntityId)
                {
                    return;
                }

                tileBox.IsMouseOverCamera = true;
            };
        }

        private void OnTileBoxPinRequested(object sender, EventArgs e)
        {
            var tileBox = sender as TileBox;
            if (tileBox == null)
            {
                return;
            }

            // Finds the host that owns this TileBox by a linear scan over all open tiles.
            var mbubble = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(tileBox)).Value.Bubble;

            if (mbubble == null)
            {
                return;
            }

            // Toggles the pin state; UpdateBubbleBounds skips pinned bubbles.
            mbubble.IsPinned = !mbubble.IsPinned;
        }

        private void OnTileBoxMoveRequested(object sender, MouseEventArgs e)
        {
            var tileBox = sender as TileBox;
            if (tileBox == null)
            {
                return;
            }

            var bubbleControl = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(tileBox)).Value.Bubble;
            if (bubbleControl == null)
            {
                return;
            }

            // The move is the difference between the current mouse position and the last one
            // recorded on the box, added to the accumulated offset. For example, with the last
            // position (100,50), the mouse at (110,45) and an offset of (20,0), the offset becomes
            // (30,-5).
            var mousePosition = e.GetPosition(null);
            var movedOffset = bubbleControl.MovedOffset;
            movedOffset.X += mousePosition.X - tileBox.MouseClickPosition.X;
            movedOffset.Y += mousePosition.Y - tileBox.MouseClickPosition.Y;

            // Storing the current position makes the next drag event add only the motion made
            // since this one, not the total since the click.
            tileBox.MouseClickPosition = mousePosition;
            bubbleControl.MovedOffset = movedOffset;
            // IsMoved stays set after the drag ends; DetachTile uses it to decide whether to save
            // a copy, and ResizeBubble uses it to decide whether to shift the bubble.
            bubbleControl.IsMoved = true;
            bubbleControl.IsMoving = tileBox.IsMoving;
            // Bounds are checked after the new offset is applied, so a drag past the edge is
            // corrected on the same event.
            bubbleControl.CheckBounds();
        }

        private void OnTileBoxMoveEnded(object sender, MouseEventArgs e)
        {
            var tileBox = sender as TileBox;
            if (tileBox == null)
            {
                return;
            }

            var bubbleControl = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(tileBox)).Value.Bubble;
            if (bubbleControl == null)
            {
                return;
            }

            // Copies the box's final moving state to the bubble when the drag ends; the offset is
            // left as the last drag event set it.
            bubbleControl.IsMoving = tileBox.IsMoving;
        }

        private void OnTileBoxMouseOverRequested(object sender, EventArgs e)
        {
            var tileBox = sender as TileBox;
            if (tileBox == null)
            {
                return;
            }

            // Hovering the tile highlights its camera ellipse; nothing happens for a view that is
            // not a camera.
            AdjustCameraEllipse(tileBox, true);
        }

        private void OnTileBoxMouseLeaveRequested(object sender, EventArgs e)
        {
            var tileBox = sender as TileBox;
            if (tileBox == null)
            {
                return;
            }

            AdjustCameraEllipse(tileBox, false);
        }

        private void OnTileBoxResizingRequested(object sender, EventArgs e)
        {
            var tileBox = sender as TileBox;
            if (tileBox == null)
            {
                return;
            }

            var bubbleControl = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(tileBox)).Value.Bubble;
            if (bubbleControl == null)
            {
                return;
            }

            // For left or top edge resizes of a moved bubble, ResizeBubble shifts the bubble's
            // canvas position first so the opposite edge stays put.
            ResizeBubble(bubbleControl, tileBox);

            // The exact type check treats only DragCompletedEventArgs as the end of a resize; any
            // other args, including derived types, count as still resizing.
            if (e.GetType() == typeof(DragCompletedEventArgs))
            {
                if (tileBox.IsResizingLeft || tileBox.IsResizingTop)
                {
                    if (bubbleControl.IsMoved)
                    {
                        // After a left or top resize of a moved bubble, ResizeBubble has changed
                        // its Canvas position directly, so MovedOffset is re-synced to it and the
                        // next drag starts from where the bubble now is.
                        bubbleControl.MovedOffset = new Point(Canvas.GetLeft(bubbleControl), Canvas.GetTop(bubbleControl));
                    }
                }
                bubbleControl.IsResizing = false;
            }
            else
            {
                bubbleControl.IsResizing = true;
            }
        }

        private void OnTileBoxCloseRequested(object sender, EventArgs e)
        {
            var tileBox = sender as TileBox;
            if (tileBox != null)
            {
                // The camera ellipse is un-highlighted and TileClosed is raised with the view;
                // this handler does not itself remove the tile from m_tileBubbles.
                AdjustCameraEllipse(tileBox, false);

                var view = tileBox.View;
                if (view != null && this.TileClosed != null)
                {
                    this.TileClosed(this, view);
                }
            }
        }

        private void OnTileBoxOpenRequested(object sender, EventArgs e)
        {
            var instance = sender as TileBox;
            if (instance != null)
            {
                // The key of the host owning this box is the view; only Camera views are tracked,
                // and each is added once.
                var camera = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(instance)).Key as Camera;
                if (camera != null && !m_camerasOnMap.Contains(camera))
                {
                    m_camerasOnMap.Add(camera);
                }

                // First refreshes every camera's ellipses, then puts the camera for the opened
                // tile into its non-hovered state.
                this.AdjustCameraEllipse();
                this.AdjustCameraEllipse(instance, false);
            }
        }

        /// <summary>
        /// Detaches all bubbles.
        /// </summary>
        public void DetachAll(Guid mapId = new Guid())
        {
            // The default mapId equals Guid.Empty, so unless a map id is passed no moved tiles are
            // copied into a BubbleKeeper. Notifications are detached before tiles.
            this.DetachAllNotifications();
            this.DetachAllTiles(mapId);
        }

        /// <summary>
        /// Detaches all notification associated to bubbles.
        /// </summary>
        public void DetachAllNotifications()
        {
            // Iterates a snapshot, because DetachNotification removes entries and changing a
            // Dictionary while enumerating it throws.
            foreach (var kv in m_notificationBubbles.ToArray())
            {
                DetachNotification(kv.Key);
            }
        }

        /// <summary>
        /// Detaches all bubbles.
        /// </summary>
        public void DetachAllTiles(Guid mapId)
        {
            // Snapshot of the keys for the same reason: each detach removes its view from
            // m_tileBubbles.
            var keysArray = m_tileBubbles.Keys.ToList();
            this.DetachTile(keysArray, mapId);
        }

        /// <summary>
        /// Detaches the tile of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void Detach(IMapObjectView view)
        {
            // Wraps the single view in a list so it goes through the same tile and notification
            // removal path.
            this.Detach(new List<IMapObjectView> {view});
        }

        /// <summary>
        /// Detaches the tile of a list of views.
        /// </summary>
        /// <param name="views">The views.</param>
        public void Detach(IList<IMapObjectView> views)
        {
            if (views == null)
            {
                return;
            }

            foreach (var view in views)
            {
                // Passes Guid.Empty, so this path never copies moved tiles into a BubbleKeeper;
                // each view loses both its tile and its notification.
                this.DetachTile(view, Guid.Empty);
                this.DetachNotification(view);
            }
        }

        /// <summary>
        /// Detaches the tile bubbles.
        /// </summary>
        /// <param name="views">The views.</param>
        /// <param name="mapId">The map id.</param>
        public void DetachTile(IList<IMapObjectView> views, Guid mapId)
        {
            foreach (var view in views)
            {
                this.DetachTile(view, mapId);
            }
        }

        /// <summary>
        /// Detaches the tile of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="mapId">The map id.</param>
        /// <param name="shouldKeepBubblesOpen">Whether we should close the bubbles or not.</param>
        public void DetachTile(IMapObjectView view, Guid mapId, bool shouldKeepBubblesOpen = false)
        {
            TileBubbleHost tileBubble;
            // Looks up the keeper for this map, taking the first match. It is used only when the
            // bubble was moved and mapId is not empty.
            var bubbleKeeper = this.BubbleKeeper.FirstOrDefault(x => x.MapId == mapId);
            if (m_tileBubbles.TryGetValue(view, out tileBubble))
            {
                if (tileBubble.Bubble != null)
                {
                    // Only user-moved bubbles on a real map are saved. A copy is stored once per
                    // view per map: if the keeper already holds that view, the earlier copy is
                    // kept and not overwritten.
                    if (tileBubble.Bubble.IsMoved && mapId != Guid.Empty)
                    {
                        if (bubbleKeeper != null)
                        {
                            if (!bubbleKeeper.PreviousBubbles.ContainsKey(view))
                            {
                                bubbleKeeper.PreviousBubbles.Add(view, tileBubble.Bubble.Copy());
                            }
                        }
                        else
                        {
                            // The first moved bubble saved for a map creates that map's keeper
                            // with the copy as its only entry.
                            this.BubbleKeeper.Add(new BubbleKeeper
                            {
                                MapId = mapId,
                                PreviousBubbles = new Dictionary<IMapObjectView, MapBubbleControl>
                                {
                                    {view, tileBubble.Bubble.Copy()}
                                }
                            });
                        }
                    }

                    // When the caller asks to keep bubbles open and this one was moved, the method
                    // stops after saving the copy and the tile stays open and registered. Unmoved
                    // tiles are closed even when that is asked.
                    if (tileBubble.Bubble.IsMoved & shouldKeepBubblesOpen)
                    {
                        return;
                    }
                }

                // The private overload does the actual teardown and may still be cancelled by the
                // view.
                this.DetachTile(view, tileBubble);
            }
        }

        /// <summary>
        /// Detaches the tile of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="tileBubble">The tile bubble display on the map.</param>
        private void DetachTile(IMapObjectView view, TileBubbleHost tileBubble)
        {
            // A view implementing the callback can cancel the close through CancelEventArgs; then
            // nothing is detached, unhooked or removed.
            var tileCallback = view as ITileMapObjectViewCallback;
            if (tileCallback != null)
            {
                var eventArgs = new CancelEventArgs();
                tileCallback.OnTileClosing(eventArgs);

                if (eventArgs.Cancel)
                {
                    return;
                }
            }

            var tileBox = tileBubble.TileBox;
            // The camera ellipses are hidden while the tile is still in m_tileBubbles, because
            // AdjustCameraEllipse(TileBox) finds the camera by scanning that dictionary and would
            // find nothing after the Remove below.
            this.AdjustCameraEllipse(tileBox);
            tileBubble.Detach();

            if (tileBox != null)
            {
                // Removes exactly the handlers that CreateTileBubble added, before the box is
                // reset and pooled for another view.
                tileBox.CloseRequested -= OnTileBoxCloseRequested;
                tileBox.OpenRequested -= OnTileBoxOpenRequested;
                tileBox.DragRequested -= OnTileBoxMoveRequested;
                tileBox.DragEnded -= OnTileBoxMoveEnded;
                tileBox.PinRequested -= OnTileBoxPinRequested;
                tileBox.ResizeRequested -= OnTileBoxResizingRequested;
                tileBox.MouseOverRequested -= OnTileBoxMouseOverRequested;
                tileBox.MouseLeaveRequested -= OnTileBoxMouseLeaveRequested;

                tileBox.ResetSettings();
                this.PutTileBoxToPool(tileBox);
            }

            // Removes the entry only after the box has been pooled.
            m_tileBubbles.Remove(view);

            var camera = view as Camera;
            if (camera != null)
            {
                camera.MouseEnter -= CameraItemOnMouseEnter(tileBox);
                camera.MouseLeave -= CameraItemOnMouseLeave(tileBox);
            }

            if (tileCallback != null)
            {
                // OnTileClosed runs after the entry is removed, so HasTile already returns false
                // for this view inside the callback.
                tileCallback.OnTileClosed();
            }
        }

        /// <summary>
        /// Detaches the notification bubbles.
        /// </summary>
        /// <param name="views">The views.</param>
        public void DetachNotification(IList<IMapObjectView> views)
        {
            // Detaches each listed view's notification; views without one are skipped by the
            // overload.
            foreach (IMapObjectView view in views)
            {
                this.DetachNotification(view);
            }
        }

        /// <summary>
        /// Detaches the notification line of a view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void DetachNotification(IMapObjectView view)
        {
            NotificationBubbleHost mapBubbleControl;
            // Views without a notification are a no-op, so calling this twice is harmless.
            if (!m_notificationBubbles.TryGetValue(view, out mapBubbleControl))
            {
                return;
            }

            // The host is detached before its entry is removed.
            mapBubbleControl.Detach();
            m_notificationBubbles.Remove(view);
        }

        /// <summary>
        /// Refreshes the entire list of bubbles being managed.
        /// </summary>
        public void RefreshBubbles()
        {
            // Tiles are refreshed before notifications.
            this.RefreshTileBubbles();
            this.RefreshNotificationBubbles();
        }

        /// <summary>
        /// Updates the bounds of the opened bubbles so that they don't go out of the canvas.
        /// </summary>
        public void UpdateBubbleBounds()
        {
            foreach (var tile in m_tileBubbles)
            {
                // Pinned bubbles keep their current bounds and size.
                if (tile.Value.Bubble.IsPinned)
                {
                    continue;
                }

                var bubbleContent = tile.Value.Bubble.BubbleContent;
                // The content's MaxWidth and MaxHeight are read after UpdateBubbleBounds runs, so
                // the TileBox is fitted to the limits in place after that call.
                tile.Value.Bubble.UpdateBubbleBounds();
                tile.Value.TileBox.ResizeToFit(bubbleContent.MaxWidth, bubbleContent.MaxHeight);
            }
        }

        /// <summary>
        /// Refershes all bubbles currently opened.
        /// </summary>
        public void RefreshTileBubbles()
        {
            // Enumerates the live dictionary, so a Refresh that opened or closed a tile during the
            // loop would throw.
            foreach (var binding in m_tileBubbles)
            {
                binding.Value.Refresh();
            }
        }

        /// <summary>
        /// Refreshes the notification bubbles.
        /// </summary>
        public void RefreshNotificationBubbles()
        {
            foreach (var notification in m_notificationBubbles)
            {
                notification.Value.Refresh();
            }
        }

        /// <summary>
        /// Only moved bubbles are repositioned. xOffset scales the horizontal canvas change by the
        /// tile's aspect ratio: with a 400 by 300 tile and CanvasChange.X of 30, xOffset is 40. A
        /// left resize then needs 360 to lie strictly between MinWidth and MaxWidth and 300 plus
        /// CanvasChange.Y strictly inside the height limits, and moves Left by -40. A left resize
        /// returns early, so the top branch is not applied on the same event. If ActualHeight is
        /// zero, xOffset is infinite or NaN, every comparison fails, and nothing moves.
        /// </summary>
        private static void ResizeBubble(MapBubbleControl draggableControl, TileBox tileBox)
        {
            var xOffset = tileBox.CanvasChange.X * (tileBox.Tile.ActualWidth / tileBox.Tile.ActualHeight);

            if (tileBox.IsResizingLeft && draggableControl.IsMoved)
            {
                if (tileBox.Tile.MinWidth < tileBox.Tile.ActualWidth - xOffset &&
                    tileBox.Tile.MaxWidth > tileBox.Tile.ActualWidth - xOffset)
                {
                    if (tileBox.Tile.MinHeight < tileBox.Tile.ActualHeight + tileBox.CanvasChange.Y &&
                        tileBox.Tile.MaxHeight > tileBox.Tile.ActualHeight + tileBox.CanvasChange.Y)
                    {
                        Canvas.SetLeft(draggableControl, Canvas.GetLeft(draggableControl) - xOffset);
                        return;
                    }
                }
            }

            // A top resize needs the height minus CanvasChange.Y to be within limits; it moves Top
            // by CanvasChange.Y and Left by xOffset.
            if (tileBox.IsResizingTop && draggableControl.IsMoved)
            {
                if (tileBox.Tile.MinWidth < tileBox.Tile.ActualWidth - xOffset &&
                    tileBox.Tile.MaxWidth > tileBox.Tile.ActualWidth - xOffset)
                {
                    if (tileBox.Tile.MinHeight < tileBox.Tile.ActualHeight - tileBox.CanvasChange.Y &&
                        tileBox.Tile.MaxHeight > tileBox.Tile.ActualHeight - tileBox.CanvasChange.Y)
                    {
                        Canvas.SetTop(draggableControl, Canvas.GetTop(draggableControl) + tileBox.CanvasChange.Y);
                        Canvas.SetLeft(draggableControl, Canvas.GetLeft(draggableControl) + xOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the camera ellipse of all the cameras in the map.
        /// </summary>
        private void AdjustCameraEllipse()
        {
            // Cameras of dirty bubbles get their default ellipse back.
            foreach (var mbubble in m_tileBubbles.Values.Select(x => x.Bubble))
            {
                if (mbubble.IsDirty)
                {
                    var cameraItem =
                        m_tileBubbles.FirstOrDefault(x => object.Equals(x.Value.Bubble, mbubble)).Key as Camera;

                    if (cameraItem == null)
                    {
                        return;
                    }

                    ResetDefaultEllipse(cameraItem);
                }
            }

            // Cameras opened earlier that no longer have a tile get both ellipses hidden; cameras
            // without ellipse parts are skipped.
            foreach (var camera in m_camerasOnMap)
            {
                if (m_tileBubbles.ContainsKey(camera) || camera.EllipseSelection == null || camera.BackgroundEllipse == null)
                {
                    continue;
                }

                camera.BackgroundEllipse.Visibility = Visibility.Hidden;
                camera.EllipseSelection.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// This method is called whenever a camera is closed in the map.
        /// </summary>
        /// <param name="tileBox">The tile box.</param>
        public void AdjustCameraEllipse(TileBox tileBox)
        {
            // Hides both ellipses of the camera that owns this box. Nothing happens if the box is
            // not in m_tileBubbles, its view is not a camera, or either ellipse is missing.
            var cameraItem = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(tileBox)).Key as Camera;
            if (cameraItem == null)
            {
                return;
            }

            if (cameraItem.EllipseSelection == null || cameraItem.BackgroundEllipse == null)
            {
                return;
            }

            cameraItem.EllipseSelection.Visibility = Visibility.Hidden;
            cameraItem.BackgroundEllipse.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// This method is called whenever a camera is hovered or closed.
        /// </summary>
        /// <param name="tileBox">The tile box.</param>
        /// <param name="isHovered">Whether Tile is hovered or not.</param>
        private void AdjustCameraEllipse(TileBox tileBox, bool isHovered)
        {
            if (m_tileBubbles == null)
            {
                return;
            }

            var cameraItem = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(tileBox)).Key as Camera;
            // The ?. is needed because FirstOrDefault on a dictionary yields a default
            // KeyValuePair with a null Value when no host owns the box.
            var mbubble = m_tileBubbles.FirstOrDefault(x => x.Value.TileBox.Equals(tileBox)).Value?.Bubble;

            if (cameraItem == null || mbubble == null || cameraItem.EllipseSelection == null)
            {
                return;
            }

            // Only a visible selection ellipse is highlighted: on hover the background is shown
            // with a black stroke and the selection turns yellow. Leaving, or a hidden selection,
            // restores the default, which also makes a hidden selection visible again.
            if (cameraItem.EllipseSelection.Visibility == Visibility.Visible)
            {
                if (isHovered)
                {
                    if (cameraItem.BackgroundEllipse != null)
                    {
                        cameraItem.BackgroundEllipse.Visibility = Visibility.Visible;
                        cameraItem.BackgroundEllipse.Stroke = new SolidColorBrush(Colors.Black);
                    }
                    cameraItem.EllipseSelection.Stroke = new SolidColorBrush(Colors.Yellow);
                }
                else
                {
                    ResetDefaultEllipse(cameraItem);
                }
            }
            else
            {
                ResetDefaultEllipse(cameraItem);
            }
        }

        /// <summary>
        /// Resets the default ellipse.
        /// </summary>
        /// <param name="cameraItem">The camera item.</param>
        private static void ResetDefaultEllipse(Camera cameraItem)
        {
            // Makes the selection visible with a half-opaque DodgerBlue stroke, then has the
            // camera apply its template again.
            if (cameraItem.EllipseSelection == null)
            {
                return;
            }

            cameraItem.EllipseSelection.Visibility = Visibility.Visible;
            cameraItem.EllipseSelection.Stroke = new SolidColorBrush(Colors.DodgerBlue);
            cameraItem.EllipseSelection.Stroke.Opacity = 0.5;
            cameraItem.OnApplyTemplate();
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// With disposing true, every bubble is detached with an empty map id, so no copies are
        /// saved. Detached boxes go back to the pool first, so the loop below disposes them along
        /// with the ones already pooled; with false nothing is released.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                DetachAll();

                lock (m_tileBoxPool)
                {
                    foreach (var tileBox in m_tileBoxPool)
                    {
                        tileBox.Dispose();
                    }

                    m_tileBoxPool.Clear();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses the finalizer because cleanup has already run.
            GC.SuppressFinalize(this);
        }

        ~BubbleManager()
        {
            // Passes false, so the finalizer releases nothing.
            Dispose(false);
        }

        #endregion
    }
}
