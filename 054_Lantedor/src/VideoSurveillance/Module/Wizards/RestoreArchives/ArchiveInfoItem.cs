using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Routables;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Module.Wizards.RestoreArchives
{
    /// <summary>
    /// Represents an archive metadata in the time range selection Step.
    /// </summary>
    public sealed class ArchiveInfoItem : DependencyObject
    {
        #region Fields
        /// <summary>
        /// EndTime's metadata defaults to DateTime.MaxValue, while MaxEndTime's defaults to
        /// MinValue. The constructor overwrites all four bounds, so these defaults are never seen
        /// after construction.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(ArchiveInfoItem), new PropertyMetadata(DateTime.MaxValue, OnPropertyEndTimeChanged));
        public static readonly DependencyProperty EndTimeUtcProperty = DependencyProperty.Register("EndTimeUtc", typeof(DateTime), typeof(ArchiveInfoItem), new PropertyMetadata(DateTime.MaxValue));
        public static readonly DependencyProperty IsCameraWarningProperty = DependencyProperty.Register("IsCameraWarning", typeof(bool), typeof(ArchiveInfoItem), new PropertyMetadata(false));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ArchiveInfoItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsCameraOfflineProperty = DependencyProperty.Register("IsCameraOffline", typeof(bool), typeof(ArchiveInfoItem), new PropertyMetadata(false));
        /// <summary>
        /// Dependency property for <see cref="IsSelected"/>.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ArchiveInfoItem), new PropertyMetadata(false));
        /// <summary>
        /// Dependency property for <see cref="MaxEndTime"/>.
        /// </summary>
        public static readonly DependencyProperty MaxEndTimeProperty = DependencyProperty.Register("MaxEndTime", typeof(DateTime), typeof(ArchiveInfoItem), new PropertyMetadata(DateTime.MinValue));
        /// <summary>
        /// Dependency property for <see cref="MinStartTime"/>.
        /// </summary>
        public static readonly DependencyProperty MinStartTimeProperty = DependencyProperty.Register("MinStartTime", typeof(DateTime), typeof(ArchiveInfoItem), new PropertyMetadata(DateTime.MaxValue));
        /// <summary>
        /// Dependency property for <see cref="Name"/>.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ArchiveInfoItem), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Dependency propoerty for <see cref="StartTime"/>.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(DateTime), typeof(ArchiveInfoItem), new PropertyMetadata(DateTime.MinValue, OnPropertyStartTimeChanged));
        /// <summary>
        /// Dependency property for <see cref="StartTimeUtc"/>.
        /// </summary>
        public static readonly DependencyProperty StartTimeUtcProperty = DependencyProperty.Register("StartTimeUtc", typeof(DateTime), typeof(ArchiveInfoItem), new PropertyMetadata(DateTime.MinValue));
        private IDatastoreProxy m_proxy;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the archive info.
        /// </summary>
        public ArchiveInfo ArchiveInfo { get; private set; }

        /// <summary>
        /// Gets the <see cref="Guid"/> of the unit/archiver that hosted the archive.
        /// </summary>
        public Guid ArchiverAgentId { get; private set; }

        /// <summary>
        /// Gets the <see cref="Guid"/> of the extension/camera that archive the video.
        /// </summary>
        public Guid ArchiveSourceId { get; private set; }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public DateTime EndTime
        {
            get { return (DateTime)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        /// <summary>
        /// Gets the end time in UTC
        /// </summary>
        public DateTime EndTimeUtc
        {
            get { return (DateTime)GetValue(EndTimeUtcProperty); }
            private set { SetValue(EndTimeUtcProperty, value); }
        }

        /// <summary>
        /// Gets the entity type.
        /// </summary>
        public EntityType EntityType { get; private set; }

        /// <summary>
        /// Gets icon which represents the source (camera) archived in this archive.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool IsCameraOffline
        {
            get { return (bool)GetValue(IsCameraOfflineProperty); }
            set { SetValue(IsCameraOfflineProperty, value); }
        }

        public bool IsCameraWarning
        {
            get { return (bool)GetValue(IsCameraWarningProperty); }
            set { SetValue(IsCameraWarningProperty, value); }
        }

        /// <summary>
        /// Gets or sets <see cref="DependencyProperty"/> for whether this item is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum possible end time.
        /// </summary>
        public DateTime MaxEndTime
        {
            get { return (DateTime)GetValue(MaxEndTimeProperty); }
            set { SetValue(MaxEndTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum possible start time.
        /// </summary>
        public DateTime MinStartTime
        {
            get { return (DateTime)GetValue(MinStartTimeProperty); }
            set { SetValue(MinStartTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the source name.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="Guid"/> of the source archived in this archive.
        /// </summary>
        public Guid SourceId { get; private set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public DateTime StartTime
        {
            get { return (DateTime)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        /// <summary>
        /// Gets the start date in UTC.
        /// </summary>
        public DateTime StartTimeUtc
        {
            get { return (DateTime)GetValue(StartTimeUtcProperty); }
            private set { SetValue(StartTimeUtcProperty, value); }
        }

        /// <summary>
        /// Gets the time zone this archive was created in.
        /// </summary>
        public TimeZoneInfo Timezone { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="ArchiveInfoItem"/>.
        /// </summary>
        /// <param name="archiveInfo"><see cref="ArchiveInfo"/> to wrap around.</param>
        /// <param name="proxy"><see cref="IDatastoreProxy"/> to access meta-data.</param>
        public ArchiveInfoItem(ArchiveInfo archiveInfo, IDatastoreProxy proxy)
        {
            // The proxy is kept so UpdateSource can look up the source entity's current name,
            // image and running state.
            m_proxy = proxy;
            ArchiveInfo = archiveInfo;
            ArchiverAgentId = archiveInfo.ArchiverAgentId;
            ArchiveSourceId = archiveInfo.ArchiveSourceId;
            Timezone = archiveInfo.Timezone;
            // Assigned before Timezone is used. The ConvertTimeFromUtc calls below need
            // StartTimeUtc, EndTimeUtc and Timezone to be set already.
            StartTimeUtc = archiveInfo.StartTime;
            EndTimeUtc = archiveInfo.EndTime;
            // Both bounds come from the stored UTC range converted into the archive's own time
            // zone, not the machine's. For example, a UTC start of 14:00 in a zone at UTC-5 gives
            // 09:00.
            MinStartTime = TimeZoneInfo.ConvertTimeFromUtc(StartTimeUtc, Timezone);
            MaxEndTime = TimeZoneInfo.ConvertTimeFromUtc(EndTimeUtc, Timezone);
            // Setting StartTime and EndTime fires their change callbacks. Those convert the local
            // value back to UTC and write it into ArchiveInfo. MinStartTime and MaxEndTime must be
            // assigned first, or the callbacks would write the registered defaults
            // (MinValue/MaxValue) instead.
            StartTime = MinStartTime;
            EndTime = MaxEndTime;
            // Runs once, at construction. The name, icon and health flags are never refreshed
            // afterwards.
            UpdateSource();
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Routes changes of EndTime, whether from binding or from code, to the instance so the UTC
        /// copies stay in sync.
        /// </summary>
        private static void OnPropertyEndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so it casts back to the owning instance before
            // forwarding.
            ArchiveInfoItem instance = d as ArchiveInfoItem;
            if (instance != null)
                instance.OnEndTimeChanged();
        }

        private static void OnPropertyStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ArchiveInfoItem instance = d as ArchiveInfoItem;
            if (instance != null)
                instance.OnStartTimeChanged();
        }
        #endregion

        #region Methods
        private void OnEndTimeChanged()
        {
            // Every edit of EndTime updates both EndTimeUtc and the wrapped ArchiveInfo, so the
            // archive record always holds the UTC form of the last value chosen. ConvertTimeToUtc
            // throws if the local time does not exist in Timezone, for example inside a
            // daylight-saving gap.
            EndTimeUtc = TimeZoneInfo.ConvertTimeToUtc(EndTime, Timezone);
            ArchiveInfo.EndTime = EndTimeUtc;
        }

        private void OnStartTimeChanged()
        {
            // Same rule as OnEndTimeChanged: the record keeps the UTC value, and a nonexistent
            // local time makes ConvertTimeToUtc throw. Nothing here checks that StartTime stays
            // within MinStartTime..EndTime; the binding UI has to enforce that range.
            StartTimeUtc = TimeZoneInfo.ConvertTimeToUtc(StartTime, Timezone);
            ArchiveInfo.StartTime = StartTimeUtc;
        }

        private void UpdateSource()
        {
            // An empty SourceId means the archive names no separate source. The archive's own
            // source (the camera) stands in for it, and the generic camera icon is used whether or
            // not the entity can still be found.
            if (ArchiveInfo.SourceId == Guid.Empty)
            {
                SourceId = ArchiveSourceId;
                Icon = ImageProvider.GetImageSource(Images.SmallImage.Camera);
                var sourceEntity = m_proxy.EntityManager.GetEntity<IBOEntity>(SourceId);

                // The entity may no longer exist in the directory. The name stored in the archive
                // is then the only one available.
                if (sourceEntity == null)
                {
                    Name = ArchiveInfo.SourceName;
                }
                else
                {
                    Name = sourceEntity.Name;
                }
            }
            else
            {
                SourceId = ArchiveInfo.SourceId;
                var sourceEntity = m_proxy.EntityManager.GetEntity<IBOEntity>(SourceId);

                // The source no longer resolves to an entity, so it is shown with the offline
                // camera icon. IsCameraOffline and IsCameraWarning keep their default false here.
                if (sourceEntity == null)
                {
                    Name = ArchiveInfo.SourceName;
                    Icon = ImageProvider.GetImageSource(Images.SmallImage.CameraOffline);
                }
                else
                {
                    Name = sourceEntity.Name;
                    // Only a resolved entity can report a running state. NotRunning maps to
                    // offline and Warning to warning; any other state leaves both flags false.
                    Icon = EntityImage.GetSmallImage(m_proxy, sourceEntity.EntityGuid, true);
                    IsCameraOffline = sourceEntity.RunningState == RunningState.NotRunning;
                    IsCameraWarning = sourceEntity.RunningState == RunningState.Warning;
                }
            }
        }
        #endregion
    }
}
