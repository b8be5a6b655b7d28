using Lantedor.Media.Ptz;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Logs.ClientServerLogs;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Interfaces.Options;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.SoftwareDevKit.Unified.Base;
using Lantedor.Soss.ExceptionTracking;
using Lantedor.Soss.ExceptionTracking.CatchBlocks;
using Lantedor.StreamManagement;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.VideoSurveillance.StreamManagement.Common;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Monitoring
{
    /// <summary>
    /// Represents the class that manages the monitoring of the FOV items in maps.
    /// </summary>
    internal sealed class MapFieldOfViewsMonitoring : Lantedor.Workspace.IWorkspaceExtension, IDisposable
    {
        #region Fields
        private Guid m_networkId = Guid.Empty;
        /// <summary>
        /// Stays null when the workspace has no proxy. Every use checks for that.
        /// </summary>
        private AggregatePtzCoordinatesManager m_aggregatePtzCoordinatesManager;

        /// <summary>
        /// Holds every subscribed adorner, including fixed and unregistered ones. Items holds only
        /// those that a camera drives.
        /// </summary>
        private readonly List<FieldOfViewAdorner> m_allFieldOfViews = new List<FieldOfViewAdorner>();
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether this feature is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is available; otherwise, <c>false</c>.
        /// </value>
        public bool CanUsePtz { get; private set; }

        /// <summary>
        /// Gets the items related to all cameras in the map.
        /// </summary>
        public Dictionary<CameraIdentity, List<FieldOfViewAdorner>> Items { get; private set; }

        /// <summary>
        /// Gets the current workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is monitoring.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is monitoring; otherwise, <c>false</c>.
        /// </value>
        public bool IsMonitoring { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MapFieldOfViewsMonitoring"/> class.
        /// </summary>
        public MapFieldOfViewsMonitoring()
        {
            // Monitoring starts on. When it is off, new adorners are ignored and incoming
            // coordinates are dropped, but angles dragged on the map are still sent.
            IsMonitoring = true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Disposes the map field of views monitoring.
        /// </summary>
        public void Dispose()
        {
            // Remove cameras from PTZ manager.
            ClearItems();

            // Cameras are removed first, while the manager is still alive. The handler is detached
            // before disposal so no coordinates arrive afterwards.
            if (m_aggregatePtzCoordinatesManager != null && !m_aggregatePtzCoordinatesManager.IsDisposed)
            {
                UnsubscribeAggregatePtzCoordinatesManager();
                m_aggregatePtzCoordinatesManager.Dispose();
                m_aggregatePtzCoordinatesManager = null;
            }
        }

        /// <summary>
        /// Called when [coordinates received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PtzCoordinatesEventArgs"/> instance containing the event data.</param>
        private void OnCoordinatesReceived(object sender, Lantedor.Media.Events.PtzCoordinatesEventArgs e)
        {
            // Only continue when monitoring
            if (!IsMonitoring) { return; }
            // Several identities can share one camera id, one per video encoder, so every match is
            // updated.
            foreach (CameraIdentity cameraIdentity in this.Items.Keys.Where(k => k.CameraId == e.CameraGuid))
            {
                List<FieldOfViewAdorner> items;
                if (this.Items.TryGetValue(cameraIdentity, out items))
                {
                    // Update pan, tilt and zoom coordinates of each item receiving the field of view coordinates.
                    foreach (FieldOfViewAdorner item in items)
                    {
                        // Hidden adorners keep their last angles until a message arrives after
                        // they are shown again.
                        if (item.IsVisible)
                        {
                            item.UpdatePtzFromCoordinates(e.Coordinates.Pan, e.Coordinates.Tilt, e.Coordinates.Zoom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [items ptz changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnFieldOfViewPtzChanged(object sender, FieldOfViewAdornerPtzArgs e)
        {
            // Send new coordinates to PTZ manager
            if (e.EntityId != Guid.Empty && m_aggregatePtzCoordinatesManager != null)
            {
                // When several identities share the camera id, only the first one receives the
                // coordinates.
                var cameraIdentity = this.Items.Keys.FirstOrDefault(k => k.CameraId == e.EntityId);

                if (this.Items.ContainsKey(cameraIdentity))
                {
                    m_aggregatePtzCoordinatesManager.SetCoordinates(cameraIdentity, PtzCoordinatesType.Unknown, e.Pan, e.Tilt, e.Zoom);
                }
            }
        }

        /// <summary>
        /// Called when [items entity identifier changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityIdChangedArgs"/> instance containing the event data.</param>
        private void OnFieldOfViewEntityIdChanged(object sender, EntityIdChangedArgs e)
        {
            // Update FOV items
            UpdateFieldOfViewEntity(sender as FieldOfViewAdorner, e.OldEntityId, e.NewEntityId);
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = (IWorkspace)workspace;
            Items = new Dictionary<CameraIdentity, List<FieldOfViewAdorner>>();
            // Both the licence and the privilege are read once here. Later changes are not seen
            // until Initialize runs again.
            CanUsePtz = FeatureAvailabilityManager.Instance.IsAvailable("39889E92-6622-44E2-B08D-3D7C3FC50D03") 
                && Workspace.Proxy != null
                && Workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BasicPtzOperations);

            // Initialize id of client network
            InitializeNetworkId();

            // Initialize the manager for field of view coordinates
            InitializePtzCoordinatesManager();
        }

        /// <summary>
        /// Adds the item in the collections.
        /// </summary>
        /// <param name="item">The item.</param>
        public async void AddItem(FieldOfViewAdorner item)
        {
            // Rejected items are not subscribed, so they never send PtzChanged. AddItem is async
            // void, so exceptions other than the three caught below are not returned to the
            // caller.
            if (!IsMonitoring || item == null || item.MapItemGuid == Guid.Empty || !CanUsePtz)
                return;

            // Each adorner is subscribed only once, even fixed ones. Entity changes then come back
            // through UpdateFieldOfViewEntity, which calls AddItem again.
            if (!m_allFieldOfViews.Contains(item))
            {
                // Subscribe events Ptz and EntityId changed.
                SubscribeFieldOfView(item);
                m_allFieldOfViews.Add(item);
            }

            // Ignore fixed FOV
            if (item.IsFixed)
                return;

            var cameraIdentity = this.Items.Keys.FirstOrDefault(k => k.CameraId == item.MapItemGuid);

            // Camera already exists in PtzCoordinatesManager
            if (this.Items.ContainsKey(cameraIdentity) && this.Items.TryGetValue(cameraIdentity, out var items))
            {
                // The camera is already registered with the manager, so only the adorner is
                // attached and no second AddCameraAsync is made.
                items.Add(item);
                return;
            }

            // Retrieve camera infos
            RetrieveCameraInfos(item.MapItemGuid, out var stream, out var videoEncoderId);

            // Without a PTZ stream and a video encoder the camera cannot be driven. The adorner
            // stays subscribed but is not in Items, so its PtzChanged finds no camera.
            if (stream == string.Empty || videoEncoderId == Guid.Empty)
                return;

            cameraIdentity = new CameraIdentity(item.MapItemGuid, videoEncoderId);

            // Add camera to PtzCoordinatesManager
            var ptzUriInfos = new List<PtzUriInfo>
            {
                new PtzUriInfo(cameraIdentity, stream),
            };
            // The entry goes in before the await, so a second AddItem for the same camera during
            // the await joins this list instead of registering the camera again.
            this.Items.Add(cameraIdentity, new List<FieldOfViewAdorner> { item });

            // If the wait is cancelled or the manager is disposed during it, the method ends
            // quietly and the Items entry added above is kept.
            try
            {
                if (m_aggregatePtzCoordinatesManager != null)
                {
                    // The label uses the count after insertion, so the third camera becomes
                    // "Camera 3".
                    bool success = await m_aggregatePtzCoordinatesManager.AddCameraAsync(ptzUriInfos, $"Camera {this.Items.Count}");
                    if (!success)
                    {
                        // Removes the whole entry, including any adorners that joined it during
                        // the await, and stops listening to this adorner.
                        this.Items.Remove(cameraIdentity);
                        UnsubscribeFieldOfView(item);
                    }
                }
            }
            catch (TaskCanceledException) {}
            catch (OperationCanceledException) {}
            catch (ObjectDisposedException) {}
        }

        /// <summary>
        /// Removes the item from the collections.
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveItem(FieldOfViewAdorner item)
        {
            if (item == null)
                return;

            // Looked up by MapItemGuid before the item is unsubscribed.
            var cameraIdentity = this.Items.Keys.FirstOrDefault(k => k.CameraId == item.MapItemGuid);

            // Remove item from all items list.
            if (m_allFieldOfViews.Contains(item))
            {
                UnsubscribeFieldOfView(item);
                m_allFieldOfViews.Remove(item);
            }

            // Remove camera from PtzCoordinatesManager if it is the last field of view
            if (m_aggregatePtzCoordinatesManager != null && this.Items.ContainsKey(cameraIdentity) &&
                this.Items.TryGetValue(cameraIdentity, out var items) && items.Remove(item) && items.Count == 0)
            {
                List<CameraIdentity> identities = new List<CameraIdentity>()
                {
                    cameraIdentity
                };
                m_aggregatePtzCoordinatesManager.RemoveCamera(identities);

                this.Items.Remove(cameraIdentity);
            }
        }

        /// <summary>
        /// Clears all the items in the collections.
        /// </summary>
        public void ClearItems()
        {
            // Remove camera from PtzCoordinatesManager
            if (m_aggregatePtzCoordinatesManager != null)
            {
                // Must run before Items.Clear, because Items.Keys is the only record of which
                // cameras were given to the manager. Items is null until Initialize has run.
                m_aggregatePtzCoordinatesManager.RemoveCamera(Items.Keys.ToList());
            }

            foreach (FieldOfViewAdorner item in m_allFieldOfViews)
            {
                UnsubscribeFieldOfView(item);
            }
            m_allFieldOfViews.Clear();

            // Clear dictionary
            Items.Clear();
        }

        /// <summary>
        /// Initializes the client network ID.
        /// </summary>
        private void InitializeNetworkId()
        {
            if (Workspace != null)
            {
                // Network ID
                var options = OptionsHelper.GetCurrentNetworkOptions(Workspace);
                if (options != null)
                {
                    // If no options are found, m_networkId stays Guid.Empty, and that value then
                    // goes to the manager and to the stream lookup.
                    m_networkId = options.ClientNetwork;
                }
            }
        }

        /// <summary>
        /// Initializes the ptz coordinates manager.
        /// </summary>
        private void InitializePtzCoordinatesManager()
        {

            // Runs after InitializeNetworkId, because the network id is passed to the manager
            // here.
            if (Workspace != null && Workspace.Proxy != null)
            {
                // Create AggregatePtzCoordinatesManager
                m_aggregatePtzCoordinatesManager = new AggregatePtzCoordinatesManager(Workspace.Proxy, m_networkId, Workspace.Proxy.CurrentUserGuid);

                SubscribeAggregatePtzCoordinatesManager();
            }
        }

        /// <summary>
        /// Retrieves the camera informations, such as streams and guid of the associated video encoder.
        /// </summary>
        /// <param name="cameraId">The camera identifier.</param>
        /// <param name="stream">The camera stream.</param>
        /// <param name="videoEncoderId">The video encoder identifier.</param>
        private void RetrieveCameraInfos(Guid cameraId, out string stream, out Guid videoEncoderId)
        {
            stream = string.Empty;
            videoEncoderId = Guid.Empty;

            if (Workspace != null && cameraId != Guid.Empty)
            {
                // Get IBOCamera and retrieve stream and video encoder guid.
                var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(cameraId);
                if (camera != null)
                {
                    try
                    {
                        // An ArgumentOutOfRangeException from the lookup is treated as no PTZ
                        // stream.
                        stream = camera.GetStreams(m_networkId).Get(StreamingType.Ptz, StreamingMode.Unknown).FirstOrDefault();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        stream = string.Empty;
                    }

                    // Read even when no stream was found. The caller needs both values.
                    videoEncoderId = camera.VideoEncoderDevice;
                }
            }
        }

        /// <summary>
        /// Updates the field of view entity.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="oldEntityId">The old entity identifier.</param>
        /// <param name="newEntityId">The new entity identifier.</param>
        private void UpdateFieldOfViewEntity(FieldOfViewAdorner sender, Guid oldEntityId, Guid newEntityId)
        {
            var cameraIdentityNew = this.Items.Keys.FirstOrDefault(k => k.CameraId == oldEntityId);
            var cameraIdentityOld = this.Items.Keys.FirstOrDefault(k => k.CameraId == newEntityId);

            // Check if entity is already monitored
            List<FieldOfViewAdorner> items = null;
            if (this.Items.ContainsKey(cameraIdentityNew))
            {
                items = this.Items[cameraIdentityNew].Where(value => value.MapItemGuid == newEntityId).ToList();
                foreach (FieldOfViewAdorner item in items)
                {
                    // Update items
                    this.Items[cameraIdentityNew].Remove(item);
                    if (this.Items.ContainsKey(cameraIdentityOld))
                    {
                        this.Items[cameraIdentityOld].AddRange(items);
                    }
                    else
                    {
                        // The new camera is not registered yet, so the adorner is added as a new item.
                        AddItem(item);
                    }
                }
            }

            // If no FOV reference was found, add the sender.
            if ((items == null || items.Count == 0) && sender != null)
            {
                // When nothing was moved, the sender is handled as a new item under its current
                // MapItemGuid. The call is not awaited, so registration finishes later.
                AddItem(sender);
            }
        }

        /// <summary>
        /// Subscribes the handlers to field of view events.
        /// </summary>
        /// <param name="fieldOfView">The field of view.</param>
        private void SubscribeFieldOfView(FieldOfViewAdorner fieldOfView)
        {
            if (fieldOfView != null)
            {
                fieldOfView.PtzChanged += OnFieldOfViewPtzChanged;
                fieldOfView.EntityIdChanged += OnFieldOfViewEntityIdChanged;
            }
        }

        /// <summary>
        /// Unsubscribes the handlers from field of views.
        /// </summary>
        /// <param name="fieldOfView">The field of view.</param>
        private void UnsubscribeFieldOfView(FieldOfViewAdorner fieldOfView)
        {
            if (fieldOfView != null)
            {
                fieldOfView.PtzChanged -= OnFieldOfViewPtzChanged;
                fieldOfView.EntityIdChanged -= OnFieldOfViewEntityIdChanged;
            }
        }

        /// <summary>
        /// Subscribes the aggregate ptz coordinates manager.
        /// </summary>
        private void SubscribeAggregatePtzCoordinatesManager()
        {
            if (m_aggregatePtzCoordinatesManager != null)
            {
                m_aggregatePtzCoordinatesManager.CoordinatesReceived += OnCoordinatesReceived;
            }
        }

        /// <summary>
        /// Unsubscribes the aggregate ptz coordinates manager.
        /// </summary>
        private void UnsubscribeAggregatePtzCoordinatesManager()
        {
            if (m_aggregatePtzCoordinatesManager != null)
            {
                m_aggregatePtzCoordinatesManager.CoordinatesReceived -= OnCoordinatesReceived;
            }
        }
        #endregion
    }
}
