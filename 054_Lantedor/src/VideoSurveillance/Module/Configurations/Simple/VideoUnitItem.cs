using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.CommandParsing;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
{
    /// <summary>
    /// VideoUnit item class
    /// </summary>
    public sealed class VideoUnitItem : EntityItem, IVideoUnitItem
    {
        #region Dependency properties

        /// <summary>
        /// DiscoveryStatus dependency property
        /// </summary>
        public static readonly DependencyProperty DiscoveryStatusProperty =
            DependencyProperty.Register(nameof(DiscoveryStatus), typeof(DiscoveredUnitItemStatus), typeof(VideoUnitItem), new PropertyMetadata(DiscoveredUnitItemStatus.Added));

        /// <summary>
        /// Identifies the <see cref="IPAddress"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IPAddressProperty =
            DependencyProperty.Register(nameof(IPAddress), typeof(string), typeof(VideoUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="IpAddressToLong"/> dependency property.
        /// </summary>
        /// <remarks>
        /// This property is used to sort the units by IP address as strings are not sorted properly. Eg. 192.168.0.1 > 192.168.0.100 necessitates long property.
        /// </remarks>
        public static readonly DependencyProperty IpAddressToLongProperty =
            DependencyProperty.Register(nameof(IpAddressToLong), typeof(long), typeof(VideoUnitItem), new PropertyMetadata((long)0));

        /// <summary>
        /// Status dependency property
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register(nameof(Status), typeof(string), typeof(VideoUnitItem), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Thumbnail dependency property
        /// </summary>
        public static readonly DependencyProperty ThumbnailProperty =
            DependencyProperty.Register(nameof(Thumbnail), typeof(ImageSource), typeof(VideoUnitItem), new PropertyMetadata(null));

        #endregion Dependency properties
        /// <summary>
        /// Kept so the completion callback can look up the thumbnail service again.
        /// </summary>
        private readonly IWorkspace m_workspace;

        /// <summary>
        /// Gets the camera Id.
        /// </summary>
        public Guid CameraId { get; private set; }

        /// <summary>
        /// Gets the command port.
        /// </summary>
        public int CommandPort { get; private set; }

        /// <summary>
        /// Gets or sets the discovery status.
        /// </summary>
        /// <value>
        /// The discovery status.
        /// </value>
        public DiscoveredUnitItemStatus DiscoveryStatus
        {
            get => (DiscoveredUnitItemStatus)GetValue(DiscoveryStatusProperty);
            set => SetValue(DiscoveryStatusProperty, value);
        }

        /// <summary>
        /// IPAddress dependency property
        /// </summary>
        public string IPAddress
        {
            get => (string)GetValue(IPAddressProperty);
            set => SetValue(IPAddressProperty, value);
        }

        /// <summary>
        /// This property is used to sort the units by IP address as strings are not sorted properly. Eg. 192.168.0.1 | 192.168.0.100 necessitates long property.
        /// </summary>
        internal long IpAddressToLong
        {
            get => (long)GetValue(IpAddressToLongProperty);
            set => SetValue(IpAddressToLongProperty, value);
        }

        /// <summary>
        /// Status dependency property
        /// </summary>
        public string Status
        {
            get => (string)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        /// <summary>
        /// Thumbnail dependency property
        /// </summary>
        public ImageSource Thumbnail
        {
            get => (ImageSource)GetValue(ThumbnailProperty);
            set => SetValue(ThumbnailProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoUnitItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="unit">The unit.</param>
        public VideoUnitItem(IWorkspace workspace, IBOVideoUnit unit)
            : base(workspace.Proxy, unit.EntityGuid, ImageSize.ExtraSmall)
        {
            m_workspace = workspace;

            IPAddress = unit.IPAddress;
            // Only a parseable address sets the sort key; an empty or malformed string leaves
            // IpAddressToLong at 0, so such units sort before all valid addresses.
            if (System.Net.IPAddress.TryParse(IPAddress, out var parsedAddress))
            {
                IpAddressToLong = DiscoveredUnit.GetIpToLong(parsedAddress);
            }

            Status = unit.RunningState.ToString();
            // Only the first camera is used; a unit with no cameras gives Guid.Empty, which
            // RefreshDiscoveryStatus reports as a license error.
            CameraId = unit.Cameras.FirstOrDefault();
            CommandPort = unit.CommandPort;

            // Called after CameraId is set, because the status depends on it.
            RefreshDiscoveryStatus();

            // If we have the cached version we don't need to async retrieve.
            var thumbnailService = ((Lantedor.Workspace.IWorkspace)m_workspace).Services.Get<IThumbnailService>();
            if (thumbnailService != null)
            {
                // The same key is used for the cached lookup and the background request, so both
                // return the same camera's thumbnail. When the unit has no camera, CameraId is
                // Guid.Empty and the key uses that value.
                var thumbnailKey = new ThumbnailKey(CameraId, true);
                var bitmapSource = thumbnailService.Retrieve(thumbnailKey, true);
                if (bitmapSource != null)
                {
                    Thumbnail = bitmapSource;
                }
                else
                {
                    // The callback may run after construction has finished, so Thumbnail can stay
                    // null for some time after the item is shown.
                    thumbnailService.BeginRetrieve(thumbnailKey, OnRetrieveThumbnailCompleted, null);
                }
            }
        }

        /// <summary>
        /// Called when [is offline changed].
        /// </summary>
        protected override void OnIsOfflineChanged()
        {
            base.OnIsOfflineChanged();
            // The base handler runs first so that IsOffline already holds the new value when the
            // status is recomputed.
            RefreshDiscoveryStatus();
        }

        /// <summary>
        /// Order matters: offline outranks a missing camera, so an offline unit without a camera
        /// shows Offline, not LicenseError. Added is set only when both checks pass.
        /// </summary>
        private void RefreshDiscoveryStatus()
        {
            if (IsOffline)
            {
                DiscoveryStatus = DiscoveredUnitItemStatus.Offline;
                return;
            }

            if (CameraId == Guid.Empty)
            {
                DiscoveryStatus = DiscoveredUnitItemStatus.LicenseError;
                return;
            }

            DiscoveryStatus = DiscoveredUnitItemStatus.Added;
        }

        private void OnRetrieveThumbnailCompleted(IAsyncResult ar)
        {
            // The service is looked up again rather than kept from the constructor; if it is no
            // longer registered, the result is dropped and Thumbnail stays null.
            var thumbnailService = ((Lantedor.Workspace.IWorkspace)m_workspace).Services.Get<IThumbnailService>();
            if (thumbnailService != null)
            {
                var bitmapSource = thumbnailService.EndRetrieve(ar);
                // A null result leaves the current Thumbnail as it is instead of clearing it.
                if (bitmapSource != null)
                {
                    // EndRetrieve runs on whatever thread completes the callback, so the
                    // dependency property is set through the Dispatcher; setting Thumbnail
                    // directly from that thread would throw, as only the owning thread may touch a
                    // DependencyObject.
                    Action setThumbnailAction = () => { Thumbnail = bitmapSource; };

                    Dispatcher.BeginInvoke(setThumbnailAction);
                }
            }
        }
    }
}
