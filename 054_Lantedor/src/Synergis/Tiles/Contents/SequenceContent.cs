using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Caps;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Controls.Structs;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// Class that defines a Sequence as a tile content .
    [Epsilon.Common.Interfaces.Serialization.SerializationServiceSurrogate(typeof(SequenceContent.SequenceContentSerializationData))]
    public class SequenceContent : EntityContentGroup, ISequenceContent
    {
        /// Identifies the IsRunning dependency property.
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register(nameof(IsRunning), typeof(bool), typeof(SequenceContent), new PropertyMetadata(false));
        /// <summary>
        /// True until the content is restored from serialized state. After that, a saved IsRunning
        /// is no longer overridden on initialize.
        /// </summary>
        private bool m_automaticSequenceStart = true;

        /// Initializes a new instance of the  class.
        protected SequenceContent()
        {
        }

        /// <summary>
        /// The constructor stores the id only. Build checks that the sequence exists and adds its
        /// cameras.
        /// </summary>
        internal SequenceContent(Guid sequenceId)
        {
            Sequence = sequenceId;
        }

        internal SequenceContent(FieldsCollection data) : base(data)
        {
            Sequence = data.GetValueOrDefault<Guid>("SequenceGuid");
        }

        /// Gets a value indicating whether [automatic sequence start].
        /// true if [automatic sequence start]; otherwise, false.
        public bool AutomaticSequenceStart => m_automaticSequenceStart;

        /// Gets or sets a value indicating whether this  is run. 
        ///  value: true if run; otherwise, false. 
        public bool IsRunning
        {
            get => (bool)GetValue(IsRunningProperty);
            set => SetValue(IsRunningProperty, value);
        }

        /// Gets a value indicating whether the obje instance can be serialized and restored to
        /// the exact same state at a later time. Usually the state of a contents is serializable
        /// when it exists on the server only.
        /// true if this instance is serializable; otherwise, false.
        public override bool IsSerializable => true;

        /// Gets the sequence.
        /// The sequence.
        public Guid Sequence
        {
            get => EntityGuid;

            // The id is also written to the "SequenceGuid" field, which the FieldsCollection
            // constructor and Build read back.
            private set
            {
                EntityGuid = value;
                EnsureFieldValue("SequenceGuid", value);
            }
        }

        /// Creates the new sequence content
        /// The workspace.
        /// The fields collection.
        /// A sequence content.
        public static ISequenceContent Build(IWorkspace workspace, FieldsCollection data)
        {
            var sequenceId = data.GetValueOrDefault<Guid>("SequenceGuid");
            return Build(workspace, sequenceId);
        }

        /// Creates the new sequence content
        /// The workspace.
        /// The sequence id.
        /// A new sequence content
        public static ISequenceContent Build(IWorkspace workspace, Guid sequenceId)
        {
            SequenceContent content = null;

            // Returns null when the sequence entity cannot be found.
            if (workspace.Proxy.EntityManager.GetEntity<IBOSequence>(sequenceId) != null)
            {
                content = new SequenceContent(sequenceId);
                content.Initialize(workspace);
                content.AddCameras();
            }

            return content;
        }

        /// Deserializes the surrogate.
        /// The workspace.
        /// The object.
        /// An instance of the object, or another dernived from  that represents the state
        ///  of the , or 
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            if (obj is SequenceContentSerializationData serializationData)
            {
                ApplySerializationData(serializationData);
                // A restored content keeps its saved IsRunning. Automatic starting is turned off,
                // including for later changes to the collection.
                m_automaticSequenceStart = false;
            }

            return this;
        }

        /// Applies the drag drop serialization data. 
        /// The workspace. 
        /// The data. 
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            base.ApplyDragDropSerializationData(workspace, data);

            if (data is SequenceContentSerializationDragDropData newData)
            {
                IsRunning = newData.IsRunning;
                Sequence = newData.Sequence;
            }
        }

        /// Fills the drag drop serialization data. 
        /// The SequenceContentDragDropData object. 
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);

            if (data is SequenceContentSerializationDragDropData newData)
            {
                newData.IsRunning = IsRunning;
                newData.Sequence = Sequence;
            }
        }

        /// Convert the object implementing  to a serializable  type.
        /// If the object you want to serialize IS , you can
        /// return  here or any other wrapper object you want to serialize instead.
        /// An object that implements the  interface.
        public override object SerializeSurrogate()
        {
            var data = new SequenceContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// Serializes the drag drop surrogate. 
        /// A new instance of . 
        public override object SerializeDragDropSurrogate()
        {
            var data = new SequenceContentSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        /// Apply serialization data.
        /// The data.
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);

            if (data is SequenceContentSerializationData newData)
            {
                IsRunning = newData.IsRunning;
                Sequence = newData.Sequence;
            }
        }

        /// Fill serialization data.
        /// The data.
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);

            if (data is SequenceContentSerializationData newData)
            {
                newData.IsRunning = IsRunning;
                newData.Sequence = Sequence;
            }
        }

        /// Initializes this instance.
        protected override void Initialize()
        {
            base.Initialize();
            // A saved running state is kept. Otherwise the sequence starts running by itself only
            // when it holds more than one content.
            IsRunning = IsRunning || (AutomaticSequenceStart && IsMultipleContent);
        }

        /// Prefetches the data needed by this content.
        /// The prefetch queries.
        public override ICollection<PrefetchQueryData> Prefetch()
        {
            var pages = base.Prefetch();
            if (EntityGuid != Guid.Empty)
            {
                pages.Add(new PrefetchQueryData(EntityGuid, ValidFlags.DefaultSequenceValidFlags));
            }

            return pages;
        }

        /// Clones the core of the object.
        /// The clone object.
        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);

            if (clone is SequenceContent content)
            {
                content.IsRunning = IsRunning;
            }
        }

        /// Determines the title.
        protected override void DetermineTitle()
        {
            // No title is computed while cloning.
            if (IsCloning)
            {
                return;
            }

            ExtractGenericTitle(Sequence);

            if (Current != null)
            {
                Title = $"{Title} ({Current.Title})";
            }
        }

        /// What to do when the content collection changed
        protected override void OnContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnContentCollectionChanged(sender, e);
            // Unlike Initialize, this overwrites IsRunning, so any collection change resets it
            // from the automatic rule.
            IsRunning = AutomaticSequenceStart && IsMultipleContent;
        }

        /// What to do when the current child changes
        protected override void OnCurrentChanged()
        {
            base.OnCurrentChanged();
            DetermineTitle();
        }

        private void AddCameras()
        {
            var sequence = Proxy.EntityManager.GetEntity<IBOSequence>(Sequence);

            if (sequence != null)
            {
                // Cameras are added only when this feature is available. Otherwise the sequence
                // stays empty.
                if (FeatureAvailabilityManager.Instance.IsAvailable(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" }))
                {
                    var sequenceChildList = sequence.SequenceChildList;
                    // All child cameras are queried in one batch before the existence checks
                    // below.
                    var entityGuidQuery = new EntityGuidQuery();

                    foreach (var sequenceChild in sequenceChildList)
                    {
                        entityGuidQuery.AddQuery(sequenceChild.Entity, EntityType.Camera, ValidFlags.DefaultCameraValidFlags);
                    }

                    Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

                    foreach (var sequenceChild in sequenceChildList)
                    {
                        // Children whose camera entity does not exist are skipped. The remaining
                        // ones are merged in list order, each with its own dwell time in seconds.
                        if (Proxy.EntityManager.EntityExist(sequenceChild.Entity, true))
                        {
                            var videoContent = new VideoContent(sequenceChild.Entity);
                            videoContent.Initialize(Workspace);
                            videoContent.DwellTime = TimeSpan.FromSeconds(sequenceChild.Dwell);
                            videoContent.SequenceData = sequenceChild;
                            Merge(videoContent);
                        }
                    }
                }
            }
        }

        /// Sequence content serialization data.
        [DataContract(Name = "SequenceContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        [Epsilon.Common.Interfaces.Serialization.SerializationServiceSurrogate(typeof(SequenceContent))]
        protected class SequenceContentSerializationData : TileContentGroupSerializationData
        {
            /// Gets or sets a value indicating whether the sequence is running.
            [DataMember(Name = "IsRunning")]
            public bool IsRunning { get; set; }

            /// Gets or sets the sequence.
            [DataMember(Name = "Sequence")]
            public Guid Sequence { get; set; }
        }

        /// Sequence content serialization drag drop data. 
        [SerializationDragDropServiceSurrogate(typeof(SequenceContent))]
        [XmlType("SequenceContent")]
        public class SequenceContentSerializationDragDropData : TileContentGroupSerializationDragDropData
        {
            /// Gets or sets a value indicating whether this  is running.
            /// value: true if running; otherwise, false.
            [XmlAttribute("IsRunning")]
            public bool IsRunning { get; set; }

            /// Gets or sets the sequence.
            /// The sequence.
            [XmlAttribute("Sequence")]
            public Guid Sequence { get; set; }
        }
    }
}
