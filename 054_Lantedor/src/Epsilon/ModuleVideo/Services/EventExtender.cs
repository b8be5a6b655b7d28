/*
 * Adds video fields to event reports and fills them for each event, but only when a specific
 * feature is available. Initialize must run first. It stores the workspace and proxy, and it turns
 * thumbnails on when the UI configuration supports monitoring thumbnails. CreateFields then builds
 * the extra field definitions. Extend fills a thumbnail key from the event's source camera, or
 * from that entity's first linked camera, and fills a snapshot from video analytics images.
 * Standardize renames camera-style fields to the generic event field names.
 */
namespace Lantedor.Epsilon.ModuleVideo.Services
{
    using Lantedor.Sentinel.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Configuration.ApplicationSettings;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Reporting.Video.Reports;
    using Lantedor.Synergis.Routables.Events;
    using System;
    using System.Collections.Generic;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using System.Collections.ObjectModel;

    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class EventExtender : IEventServiceExtender
    {
        // Rebuilt by CreateFields. Fields exposes a read-only wrapper over this same list, not a
        // copy.
        private readonly List<IField> m_fields = new List<IField>();

        #region Properties

        public IList<EventType> DuplicatedEventTypes
        {
            get
            {
                // A new empty list on every read, so no event types are reported as duplicated.
                return new List<EventType>();
            }
        }

        public IList<IField> Fields
        {
            get
            {
                return new ReadOnlyCollection<IField>(m_fields);
            }
        }

        private Boolean SupportsThumbnails { get; set; }

        private IDatastoreProxy Proxy { get; set; }

        private IWorkspace Workspace { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EventExtender class.
        /// </summary>
        public EventExtender()
        {
            // Thumbnails stay off until Initialize finds a UI configuration that enables them.
            SupportsThumbnails = false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the extender with the workspace object.
        /// </summary>
        /// <param name="workspace">The workspace object</param>
        public void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            // CreateFields and Extend read Workspace and Proxy, so they depend on this having run
            // first.
            Workspace = workspace;
            Proxy = Workspace.Proxy;

            var appConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (appConfig != null)
            {
                SupportsThumbnails = appConfig.Thumbnails.SupportsMonitoring;
            }
        }

        /// <summary>
        /// Extra fields.
        /// </summary>
        public void CreateFields()
        {
            // Clearing first keeps repeated calls from duplicating fields. The thumbnail field is
            // added only when supported, while the snapshot field is always added.
            m_fields.Clear();

            if (SupportsThumbnails)
            {
                var thumbnailField = ProxyReport.BuildField(Workspace, FieldKeys.ThumbnailField);
                m_fields.Add(thumbnailField);
            }
            var snapshotField = VideoReport.BuildField(Workspace, FieldKeys.Snapshot);
            m_fields.Add(snapshotField);
        }

        /// <summary>
        /// Extend the base event fields with the module extra-fields.
        /// </summary>
        /// <param name="event">Event instance.</param>
        /// <param name="fields">Extended fields.</param>
        /// <returns>True if the report extender succeeds, false otherwise.</returns>
        public Boolean Extend(Synergis.Routables.Events.Event @event, FieldsCollection fields)
        {
            var originGuid = fields.GetValueOrDefault<Guid>(FieldKeys.SourceEntityGuid);

            // Thumbnail keys are only set when thumbnails are supported and an event is given. The
            // snapshot step below runs either way.
            if (SupportsThumbnails &&
                @event != null)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(originGuid);
                // A camera source is keyed on itself at the event time. Otherwise the first linked
                // camera is used. A missing entity, or one with no cameras, sets no thumbnail.
                if (entity is IBOCamera)
                {
                    fields[FieldKeys.ThumbnailField] = new ThumbnailKey(originGuid, @event.Timestamp);
                }
                else
                {
                    var cameraLinked = entity as IBOSupportCameras;

                    if (cameraLinked != null)
                    {
                        var sources = cameraLinked.Cameras;
                        if (sources != null && sources.Count > 0)
                        {
                            var key = new ThumbnailKey(sources[0], @event.Timestamp);
                            fields[FieldKeys.ThumbnailField] = key;
                        }
                    }
                }
            }

            var analyticsEvent = @event as VideoAnalyticsEvent;

            // Only video analytics events with a non-null image get a snapshot value.
            if (analyticsEvent != null)
            {
                byte[] image = analyticsEvent.Image;
                if (image != null)
                {
                    fields[FieldKeys.Snapshot] = image;
                }
            }

            // Always reports success, even when no field was set.
            return true;
        }

        /// <summary>
        /// Standardizes the fields layout for events, according to their event type.
        /// </summary>
        /// <param name="fields">Fields when the event property window is called.</param>
        public void Standardize(FieldsCollection fields)
        {
            // The event time and notes fields are renamed only when a camera guid field is
            // present.
            if (fields.Contains(FieldKeys.CameraGuid))
            {
                fields.Rename(FieldKeys.CameraGuid, FieldKeys.SourceEntityGuid);
                fields.Rename(FieldKeys.EventTime, FieldKeys.EventTimestamp);
                fields.Rename(FieldKeys.Notes, FieldKeys.EventDescription);
            }
        }
        #endregion

        #region Private Methods
        private void OnFieldsChanged(FieldsChangedEventArgs e)
        {
            // The event is raised only when a handler is attached.
            if (FieldsChanged != null)
            {
                FieldsChanged(this, e);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Notification on fields changed
        /// </summary>
        public event EventHandler<FieldsChangedEventArgs> FieldsChanged;
        #endregion
    }
}
