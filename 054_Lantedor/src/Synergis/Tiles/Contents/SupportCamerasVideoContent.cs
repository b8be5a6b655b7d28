using System;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// This attribute links the class to its saved data contract, and the nested data type names
    /// this class back in its own attribute. Both attributes must stay paired for restoring to
    /// work.
    /// </summary>
    [SerializationServiceSurrogate(typeof(SupportCamerasVideoContent.SupportCamerasVideoContentSerializationData))]
    public class SupportCamerasVideoContent : VideoContent
    {
        /// <summary>
		/// Gets a boolean indicating if this object can be serialized.
		/// </summary>
		public override bool IsSerializable
        {
            get { return true; }
        }


        /// <summary>
        /// determine the guid of the SupportCamera related to the displayed camera.
        /// </summary>
	    public Guid SupportCamerasEntity
        {
            get;
            // The group guid is set only through the constructor, when serialized data is applied,
            // or when cloning.
            private set;
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="SupportCamerasVideoContent"/> class.
		/// </summary>
		/// <param name="supportCamerasGuid">The support cameras entity guid.</param>
		/// <param name="camera">The camera guid.</param>
		/// <param name="mode">The mode.</param>
		/// <param name="dt">The footage time.</param>
        public SupportCamerasVideoContent(Guid supportCamerasGuid, Guid camera, VideoMode mode, DateTime dt)
            : base(camera, mode, dt)
        {
            SupportCamerasEntity = supportCamerasGuid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportCamerasVideoContent"/> class.
        /// </summary>
        protected SupportCamerasVideoContent()
        {
        }


        /// <summary>
        /// Uses the serialization surrogate.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="obj">The object.</param>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // A null or unrelated payload still reaches the base class, since the type tests below
            // simply skip the group guid and leave it unchanged.
            ApplySerializationData(obj as SupportCamerasVideoContentSerializationData);

            return this;
        }

        /// <summary>
        /// Generate the serialization surrogate.
        /// </summary>
        public override object SerializeDragDropSurrogate()
        {
            SupportCamerasVideoContentSerializationDragDropData serializationData = new SupportCamerasVideoContentSerializationDragDropData();

            FillDragDropSerializationData(serializationData);

            return serializationData;
        }

        /// <summary>
        /// Generate the serialization surrogate.
        /// </summary>
        public override object SerializeSurrogate()
        {
            SupportCamerasVideoContentSerializationData serializationData = new SupportCamerasVideoContentSerializationData();

            FillSerializationData(serializationData);

            return serializationData;
        }

        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            // The base class restores the camera and playback fields first. The group guid is
            // added on top of them, only when the payload is of the matching drag-drop type.
            base.ApplyDragDropSerializationData(workspace, data);

            if (data is SupportCamerasVideoContentSerializationDragDropData castedData)
            {
                SupportCamerasEntity = castedData.SupportCamerasEntity;
            }
        }

        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);

            // Data saved by a plain video content lacks the group field, so the guid keeps its
            // previous value. On a content built with the protected constructor, that value is
            // Guid.Empty.
            if (data is SupportCamerasVideoContentSerializationData castedData)
            {
                SupportCamerasEntity = castedData.SupportCamerasEntity;
            }
        }

        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);

            // The clone may be of another content type. The cast result is checked so that only a
            // SupportCamerasVideoContent receives the group link and the playback state.
            SupportCamerasVideoContent contentClone = clone as SupportCamerasVideoContent;
            if (contentClone != null)
            {
                // Copying the group guid keeps the clone's title and saved data tied to the same
                // group as the source.
                contentClone.SupportCamerasEntity = SupportCamerasEntity;
                contentClone.Camera = Camera;
                contentClone.VideoMode = VideoMode;
                contentClone.VideoTime = VideoTime;
                contentClone.BeginTime = BeginTime;
                contentClone.EndTime = EndTime;
                contentClone.IsPaused = IsPaused;
                contentClone.DwellTime = this.DwellTime;
                contentClone.SequenceData = this.SequenceData;
            }
        }

        
        /// <summary>
        /// Determine the content image based on the content configuration.
        /// </summary>
        protected override void DetermineImage()
        {
            if (Proxy != null)
            {
                if (SupportCamerasEntity != Guid.Empty)
                {
                    ImageSource = EntityImage.GetSmallImage(Proxy, SupportCamerasEntity);
                }

                ImageSource = EntityImage.GetSmallImage(Proxy, Camera);
            }
            else
            {
                ImageSource = null;
            }
            
        }
        

        /// <summary>
        /// Determine the title of the content based on the content configuration.
        /// </summary>
        protected override void DetermineTitle()
        {
            base.DetermineTitle();


            // Title shows something like: supportcamerasname/cameraname.
            var cameraTitle = Title;
            // An empty group guid means the content is tied to no support cameras group, and the
            // title then stays the plain camera name.
            if (SupportCamerasEntity != Guid.Empty)
            {
                var supportCamerasProxy = Proxy.EntityManager.GetEntity<IBOSupportCameras>(SupportCamerasEntity);
                // When the group entity cannot be found, the prefix is the localized "none" label
                // with no slash after it. An example title is "Lobby/Cam 3".
                Title = supportCamerasProxy != null ? string.Concat(supportCamerasProxy.Name, "/") : TLanguage.GetString(TID.LabelNone);
                // LogicalId is set only when a group guid is present, and it becomes null when the
                // group entity cannot be found.
                LogicalId = supportCamerasProxy?.LogicalID;
            }

            Title += cameraTitle;
            // FullPathTitle always matches the combined title, so both show the same group and
            // camera path.
            FullPathTitle = Title;
        }


        /// <summary>
        /// Fill the drag drop serialization data.
        /// </summary>
        /// <param name="data">The serialization data.</param>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);


            // The group guid is written only into drag-drop payloads of this exact type, and other
            // payload types receive just the base fields.
            if (data is SupportCamerasVideoContentSerializationDragDropData castedData)
            {
                castedData.SupportCamerasEntity = SupportCamerasEntity;
            }
        }

        /// <summary>
        /// Fill the serialization data.
        /// </summary>
        /// <param name="data">The serialization data.</param>
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);


            // Only the data contract type declared in the surrogate attribute carries the group
            // guid through a saved workspace.
            if (data is SupportCamerasVideoContentSerializationData castedData)
            {
                castedData.SupportCamerasEntity = SupportCamerasEntity;
            }
        }
        

        /// <summary>
        /// Represents the support cameras video content serialization drag drop data.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(SupportCamerasVideoContent))]
        [XmlType("SupportCamerasVideoContent")]
        public class SupportCamerasVideoContentSerializationDragDropData : VideoContentSerializationDragDropData
        {
            /// <summary>
            /// Gets or sets the support cameras entity guid.
            /// </summary>
            /// <value>
            /// The support cameras entity guid.
            /// </value>
            [XmlAttribute("SupportCamerasEntity")]
            public Guid SupportCamerasEntity
            {
                get; set;
            }

        }

        /// <summary>
        /// Represents the support cameras video content serialization data.
        /// </summary>
        [SerializationServiceSurrogate(typeof(SupportCamerasVideoContent))]
        [DataContract(Name = "SupportCamerasVideoContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        protected class SupportCamerasVideoContentSerializationData : VideoContentSerializationData
        {
            /// <summary>
            /// Gets or sets the support cameras entity guid.
            /// </summary>
            /// <value>
            /// The support cameras entity guid.
            /// </value>
            [DataMember(Name = "SupportCamerasEntity")]
            public Guid SupportCamerasEntity
            {
                get; set;
            }
        }
    }
}
