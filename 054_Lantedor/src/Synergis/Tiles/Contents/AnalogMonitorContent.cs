/*
 * Tile content group for an analog monitor entity. It holds the monitor id, an optional connected
 * entity id and a sequencing flag. Setting the monitor id copies it into the field value
 * AnalogMonitorGuid and raises EntityChanged, but only when the id actually changes. The
 * sequencing methods do no work themselves: each one only raises an event, and the subscribers
 * carry out start, stop, next or previous. Initialize seeds the group with one empty EntityContent
 * sub-content. The persistence surrogate carries both ids, while the drag-and-drop surrogate
 * carries only the monitor id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Platform.Common.Core;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Epsilon.Common.Interfaces.Workspace;



namespace Lantedor.Synergis.Tiles.Contents
{
    [SerializationServiceSurrogate(typeof(AnalogMonitorContentSerializationData))]
    public class AnalogMonitorContent : SourceContentBase,
        IAnalogMonitorContent
    {
        #region Private Fields

        private Guid m_analogMonitor;
        private Guid m_connectedEntity;
        private bool m_sequencingStarted;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised only from the AnalogMonitor setter, and only when the id changes.
        /// </summary>
        public event EventHandler EntityChanged;

        /// <summary>
        /// Each of these is raised only by its matching public method, with the content as sender
        /// and EventArgs.Empty.
        /// </summary>
        public event EventHandler StartSequencingEvent;
        public event EventHandler StopSequencingEvent;
        public event EventHandler NextContentEvent;
        public event EventHandler PreviousContentEvent;
        public event EventHandler SequencingChangedEvent;

        #endregion

        #region Public Methods

        /// <summary>
        /// Compares against the monitor id only; ConnectedEntity is not considered.
        /// </summary>
        public bool ContainsEntity(Guid entity)
        {
            return EntityGuid == entity;
        }

        public void ClearSubContents()
        {
            ClearContents();
        }

        public void AddEmptySubContent()
        {
            // An EntityContent built with no arguments is merged in as a sub-content with no
            // entity set.
            EntityContent entityContent = new EntityContent();
            Merge(entityContent);
        }

        public void StartSequencing()
        {
            // Invoking a delegate that has no subscribers would throw, so with no listener the
            // call does nothing.
            if (StartSequencingEvent != null)
            {
                StartSequencingEvent(this, EventArgs.Empty);
            }
        }

        public void StopSequencing()
        {
            if (StopSequencingEvent != null)
            {
                StopSequencingEvent(this, EventArgs.Empty);
            }
        }

        public void NextContent()
        {
            if (NextContentEvent != null)
            {
                NextContentEvent(this, EventArgs.Empty);
            }
        }

        public void PreviousContent()
        {
            if (PreviousContentEvent != null)
            {
                PreviousContentEvent(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Public Properties

        public Guid AnalogMonitor
        {
            get { return m_analogMonitor; }
            protected set
            {
                // The equality check turns assigning the same id into a no-op: the field value is
                // not rewritten and EntityChanged is not raised.
                if (value != m_analogMonitor)
                {
                    m_analogMonitor = value;
                    EnsureFieldValue("AnalogMonitorGuid", value);
                    OnEntityChanged();
                }
            }
        }

        /// <summary>
        /// A plain value with no notification; of the code here, only the persistence methods read
        /// or write it.
        /// </summary>
        public Guid ConnectedEntity
        {
            get { return m_connectedEntity; }
            set { m_connectedEntity = value; }
        }


        /// <summary>
        /// Always false for this content.
        /// </summary>
        public bool AutomaticSequenceStart
        {
            get { return false; }
        }

        public override bool IsValid
        {
            // Valid only while the entity manager can resolve the monitor id to an
            // IBOAnalogMonitor.
            get { return Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(AnalogMonitor) != null; }
        }

        public bool IsRunning
        {
            // Backed by IsRunningProperty, whose default is false.
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public bool SequencingStarted
        {
            get { return m_sequencingStarted; }
            set
            {
                // Unlike AnalogMonitor, every assignment raises SequencingChangedEvent, even when
                // the value does not change.
                m_sequencingStarted = value;
                if (SequencingChangedEvent != null)
                {
                    SequencingChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Alias for AnalogMonitor, used by ContainsEntity, DetermineImage and DetermineTitle.
        /// </summary>
        public Guid EntityGuid
        {
            get { return AnalogMonitor; }
        }

        #endregion

        #region Property Fields

        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register("IsRunning",
            typeof(bool), typeof(AnalogMonitorContent), new PropertyMetadata(false));

        #endregion

        #region SerializableContentMethods

        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);
            // Only the matching surrogate type restores the two ids; any other type gets only the
            // base data applied.
            if (data is AnalogMonitorContentSerializationData)
            {
                AnalogMonitorContentSerializationData serializedData = data as AnalogMonitorContentSerializationData;
                // Goes through the setter, so a different id updates the field value and raises
                // EntityChanged.
                AnalogMonitor = serializedData.AnalogMonitor;
                ConnectedEntity = serializedData.ConnectedEntity;
            }
        }

        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);
            if (data is AnalogMonitorContentSerializationData)
            {
                AnalogMonitorContentSerializationData serializedData = data as AnalogMonitorContentSerializationData;
                serializedData.AnalogMonitor = AnalogMonitor;
                serializedData.ConnectedEntity = ConnectedEntity;
            }
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <remarks>Use this method to populate the content will your content internal elements.</remarks>
        protected override void Initialize()
        {
            // Base initialization runs before the empty sub-content is added.
            base.Initialize();
            AddEmptySubContent();
        }

        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);
            AnalogMonitorContent cloneContent = clone as AnalogMonitorContent;
            if (cloneContent != null)
            {
                // Only the monitor id and the running flag are set here, on top of what
                // base.CloneCore copies.
                cloneContent.AnalogMonitor = AnalogMonitor;
                cloneContent.IsRunning = IsRunning;
            }
        }

        protected override void DetermineImage()
        {
            // A null proxy gives no image.
            ImageSource = Proxy != null ? EntityImage.GetSmallImage(Proxy, EntityGuid) : null;
        }

        protected override void DetermineTitle()
        {
            // The title comes from the monitor entity alone.
            ExtractGenericTitle(EntityGuid);
        }
        private void OnEntityChanged()
        {
            if (EntityChanged != null)
            {
                EntityChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Persistence shape: both ids as DataContract members, whose names are the stored keys.
        /// </summary>
        [DataContract(Name = "AnalogMonitorContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        [SerializationServiceSurrogate(typeof(AnalogMonitorContent))]
        protected class AnalogMonitorContentSerializationData : TileContentGroupSerializationData
        {
            [DataMember(Name = "AnalogMonitor")]
            public Guid AnalogMonitor { get; set; }
            [DataMember(Name = "ConnectedEntity")]
            public Guid ConnectedEntity { get; set; }
        }

        /// <summary>
        /// The drag-and-drop shape has only the monitor id as an XML attribute, so ConnectedEntity
        /// does not travel with a drag.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(AnalogMonitorContent))]
        [XmlType("AnalogMonitorContent")]
        public class AnalogMonitorContentSerializationDragDropData : TileContentGroupSerializationDragDropData
        {
            [XmlAttribute("AnalogMonitor")]
            public Guid AnalogMonitor { get; set; }
        }

        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            base.ApplyDragDropSerializationData(workspace, data);
            AnalogMonitorContentSerializationDragDropData serializedData = data as AnalogMonitorContentSerializationDragDropData;
            if (serializedData != null)
            {
                AnalogMonitor = serializedData.AnalogMonitor;
            }
        }

        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);
            AnalogMonitorContentSerializationDragDropData serializedData = data as AnalogMonitorContentSerializationDragDropData;
            if (serializedData != null)
            {
                serializedData.AnalogMonitor = AnalogMonitor;
            }
        }

        public override object SerializeSurrogate()
        {
            AnalogMonitorContentSerializationData data = new AnalogMonitorContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // Restores this instance from the surrogate and returns it.
            ApplySerializationData(obj as AnalogMonitorContentSerializationData);
            return this;
        }

        public override object SerializeDragDropSurrogate()
        {
            var dragDropData = new AnalogMonitorContentSerializationDragDropData();
            FillDragDropSerializationData(dragDropData);
            return dragDropData;
        }
        #region properties

        /// <summary>
        /// Always true.
        /// </summary>
        public override bool IsOnlineContent
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this content is serializable.
        /// </summary>
        public override bool IsSerializable
        {
            get { return true; }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Leaves the monitor id empty so the deserialization methods can set it later.
        /// </summary>
        protected AnalogMonitorContent()
        {
        }

        /// <summary>
        /// Construct an analog monitor content
        /// </summary>
        /// <param name="analogMonitor">the analog monitor guid</param>
        internal AnalogMonitorContent(Guid analogMonitor)
        {
            // The setter runs here. Because the field starts at Guid.Empty, any non-empty id
            // writes the field value and raises EntityChanged.
            AnalogMonitor = analogMonitor;
        }

        /// <summary>
        /// Construct an analog monitor content from a fieldscollection
        /// </summary>
        /// <param name="data">the fieldscollection to reconstruct the content from</param>
        internal AnalogMonitorContent(FieldsCollection data)
        {
            // Reads the id stored under AnalogMonitorGuid, the same key the AnalogMonitor setter
            // writes.
            AnalogMonitor = data.GetValueOrDefault<Guid>("AnalogMonitorGuid");
        }
        #endregion

        #region Prefetch

        public override ICollection<PrefetchQueryData> Prefetch()
        {
            // Adds a core-data query for the monitor to the base list, so the monitor entity is
            // fetched along with whatever the base requests.
            ICollection<PrefetchQueryData> prefetchesData = base.Prefetch();

            prefetchesData.Add(new PrefetchQueryData(AnalogMonitor, ValidFlags.CoreData));
            
            return prefetchesData;
        }

        #endregion

    }
}
