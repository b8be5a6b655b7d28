/*
 * Video tile content that ties a camera view to an access point group and, optionally, one access
 * point within that group. The two ids are kept in fields and copied into the content's field
 * values by their setters. The constructors, both deserialization paths and cloning all set the
 * ids through those setters, so the field and the field value stay in step. Saved state goes
 * through a DataContract surrogate and drag-and-drop state through an XML surrogate; in both, the
 * access point id is carried in the member named Floor. The title and image are rebuilt from these
 * ids and the camera held by the base video content.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Resources.Image;


namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// The attribute links this content to its persistence surrogate type, and that type's
    /// attribute points back to this class.
    /// </summary>
    [SerializationServiceSurrogate(typeof(AccessPointGroupVideoContentSerializationData))]
    public class AccessPointGroupVideoContent : VideoContent, IAccessPointGroupVideoContent, IPlaybackContent
    {
        private Guid m_accessPointGroup;
        /// <summary>
        /// Stays Guid.Empty when the group-only constructor is used; DetermineTitle treats
        /// Guid.Empty as "no access point" and then builds a two-part title.
        /// </summary>
        private Guid m_accessPoint;
        public Guid AccessPoint
        {
            get { return m_accessPoint; }
            private set
            {
                m_accessPoint = value;
                // The id is written under the key AccessPointGuid, the same key DetermineTitle
                // passes to ExtractGenericTitle to look up the access point's name.
                EnsureFieldValue("AccessPointGuid", value);
            }
        }

        public Guid AccessPointGroup
        {
            get { return m_accessPointGroup; }
            private set
            {
                m_accessPointGroup = value;
                // Written under AccessPointGroupGuid, the key DetermineTitle always resolves for
                // the first part of the title.
                EnsureFieldValue("AccessPointGroupGuid", value);
            }
        }

        public override bool IsSerializable
        {
            get { return true; }
        }

        /// <summary>
        /// Group-only form: AccessPoint is not assigned and keeps Guid.Empty.
        /// </summary>
        public AccessPointGroupVideoContent(Guid accesspointGroup, Guid camera, VideoMode mode, DateTime dt)
            : base(camera, mode, dt)
        {
            AccessPointGroup = accesspointGroup;
        }

        public AccessPointGroupVideoContent(Guid accesspointGroup, Guid accessPoint, Guid camera, VideoMode mode, DateTime dt)
            : base(camera, mode, dt)
        {
            AccessPointGroup = accesspointGroup;
            AccessPoint = accessPoint;
        }

        /// <summary>
        /// Leaves both ids empty; DeserializeSurrogate or ApplyDragDropSerializationData can fill
        /// them in afterwards.
        /// </summary>
        protected AccessPointGroupVideoContent() { }

        #region ISerializationServiceSurrogateMethods
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // Restores this same instance from the surrogate and returns it, rather than building
            // a new object.
            ApplySerializationData(obj as AccessPointGroupVideoContentSerializationData);
            return this;
        }

        /// <summary>
        /// Serializes an object in when a drag and drop happens (must be new or different).
        /// </summary>
        /// <returns>A serialized object that can kept when shutting down or save a workspace.</returns>
        public override object SerializeDragDropSurrogate()
        {
            AccessPointGroupVideoContentSerializationDragDropData dragDropData = new AccessPointGroupVideoContentSerializationDragDropData();
            FillDragDropSerializationData(dragDropData);
            return dragDropData;
        }

        /// <summary>
        /// Serializes an object in the simplest way possible without taking into account its contents.
        /// </summary>
        /// <returns>A serialized object that can kept when shutting down or save a workspace.</returns>
        public override object SerializeSurrogate()
        {
            AccessPointGroupVideoContentSerializationData data = new AccessPointGroupVideoContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        protected override void ApplySerializationData(ContentSerializationData data)
        {
            // Base state is restored first, then the ids are set through their setters so the
            // field values are updated too.
            base.ApplySerializationData(data);
            AccessPointGroupVideoContentSerializationData serializedData = data as AccessPointGroupVideoContentSerializationData;

            // Any other surrogate type leaves both ids as they were.
            if (serializedData != null)
            {
                AccessPointGroup = serializedData.AccessPointGroup;
                // Floor holds the access point id, matching what FillSerializationData writes.
                AccessPoint = serializedData.Floor;
            }
        }

        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);
            AccessPointGroupVideoContentSerializationData serializedData = data as AccessPointGroupVideoContentSerializationData;

            if (serializedData != null)
            {
                // Mirror of ApplySerializationData: the group id goes to AccessPointGroup and the
                // access point id to Floor.
                serializedData.AccessPointGroup = AccessPointGroup;
                serializedData.Floor = AccessPoint;
            }
        }
        #endregion

        #region SerializableContentMethods

        protected override void ApplyDragDropSerializationData(IWorkspace workspace,
            ContentSerializationDragDropData data)
        {
            // Drag-and-drop restore follows the same order as the persistence path: base state
            // first, then the two ids.
            base.ApplyDragDropSerializationData(workspace, data);
            AccessPointGroupVideoContentSerializationDragDropData serializedData =
                data as AccessPointGroupVideoContentSerializationDragDropData;
            if (serializedData != null)
            {
                AccessPointGroup = serializedData.AccessPointGroup;
                AccessPoint = serializedData.Floor;
            }
        }

        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);
            AccessPointGroupVideoContent cloneContent = clone as AccessPointGroupVideoContent;

            if (cloneContent != null)
            {
                // The ids go through the private setters so the clone's field values match;
                // camera, mode and time are also set here on top of base.CloneCore.
                cloneContent.AccessPointGroup = AccessPointGroup;
                cloneContent.AccessPoint = AccessPoint;
                cloneContent.Camera = Camera;
                cloneContent.VideoMode = VideoMode;
                cloneContent.VideoTime = VideoTime;
            }
        }

        protected override void DetermineImage()
        {
            // With no proxy there is nothing to look images up from, so the image is cleared.
            if (Proxy != null)
            {
                if (AccessPoint != Guid.Empty)
                {
                    ImageSource = EntityImage.GetSmallImage(Proxy, AccessPoint);
                }

                if (AccessPointGroup != Guid.Empty)
                {
                    ImageSource = EntityImage.GetSmallImage(Proxy, AccessPointGroup);
                }

                ImageSource = EntityImage.GetSmallImage(Proxy, Camera);
            }
            else
            {
                ImageSource = null;
            }
        }

        protected override void DetermineTitle()
        {
            // The base title is captured first, because each ExtractGenericTitle call replaces
            // Title.
            base.DetermineTitle();
            string titleFromCamera = Title;
            string titleFromAccessPoint = string.Empty;

            // The access point name is looked up only when an access point is set; otherwise
            // titleFromAccessPoint stays empty and is skipped below.
            if (AccessPoint != Guid.Empty)
            {
                ExtractGenericTitle("AccessPointGuid");
                titleFromAccessPoint = Title;
            }

            ExtractGenericTitle("AccessPointGroupGuid");

            if (!string.IsNullOrEmpty(titleFromAccessPoint))
            {
                Title = Title + "/" + titleFromAccessPoint;
            }

            // The result reads group/access point/camera. For example, Lobby, Door 1 and Cam A
            // give Lobby/Door 1/Cam A, and with AccessPoint empty the title is Lobby/Cam A.
            Title = Title + "/" + titleFromCamera;

            // FullPathTitle gets the same composed string.
            FullPathTitle = Title;
        }

        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);
            AccessPointGroupVideoContentSerializationDragDropData newData = data as AccessPointGroupVideoContentSerializationDragDropData;

            if (newData != null)
            {
                newData.AccessPointGroup = AccessPointGroup;
                // Floor again carries the access point id, this time in the drag-and-drop data.
                newData.Floor = AccessPoint;
            }
        }
        #endregion

        /// <summary>
        /// XML shape used for drag and drop; both ids are written as attributes.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(AccessPointGroupVideoContent))]
        [XmlType("AccessPointGroupVideoContent")]
        public class AccessPointGroupVideoContentSerializationDragDropData : VideoContentSerializationDragDropData
        {
            [XmlAttribute("AccessPointGroup")]
            public Guid AccessPointGroup { get; set; }
            [XmlAttribute("Floor")]
            public Guid Floor { get; set; }
        }

        /// <summary>
        /// This class is to handle the serialization of the AccessPointGroupVideoContent.
        /// </summary>
        [DataContract(Name = "AccessPointGroupVideoContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        [SerializationServiceSurrogate(typeof(AccessPointGroupVideoContent))]
        protected class AccessPointGroupVideoContentSerializationData : VideoContentSerializationData
        {
            /// <summary>
            /// These DataMember names are the keys stored in saved data, so renaming them changes
            /// what existing saved content maps to.
            /// </summary>
            [DataMember(Name = "AccessPointGroup")]
            public Guid AccessPointGroup { get; set; }
            [DataMember(Name = "Floor")]
            public Guid Floor { get; set; }
        }
    }
}
