using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents an Asset <see cref="EntityContent"/> that gets connected to a camera <see cref="ITile"/> or
    /// a browser <see cref="ITile"/>.
    /// </summary>
    [SerializationServiceSurrogate(typeof(AssetContentSerializationData))]
    public class AssetContent : EntityContent, IAssetContent
    {
        /// <summary>
        /// The contract name and namespace are part of saved layouts; renaming them breaks loading
        /// of existing data.
        /// </summary>
        [DataContract(Name = "AssetContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        [SerializationServiceSurrogate(typeof(AssetContent))]
        protected class AssetContentSerializationData : TileContentSerializationData
        {
            /// <summary>
            /// The member name "Asset" is the stored key; changing it loses the asset id from saved
            /// layouts.
            /// </summary>
            [DataMember(Name = "Asset")]
            public Guid Asset { get; set; }
        }
        /// <summary>
        /// Drag-and-drop uses a separate XML shape, so Asset is written as an attribute named after
        /// the property.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(AssetContent))]
        [XmlType("AssetContent")]
        public class AssetContentSerializationDragDropData : ContentSerializationDragDropData
        {
            /// <summary>
            /// Gets or sets the asset.
            /// </summary>
            [XmlAttribute(nameof(Asset))]
            public Guid Asset { get; set; }
        }

        // Attributes
        private ImageSource m_photo;

        #region Public Properties

        /// <summary>
        /// Asset unique id.
        /// </summary>
        /// <remarks>
        /// Note that <see cref="EntityContent.EntityGuid"/> is exactly the same property. The alias is used to be expressive.
        /// </remarks>
        public Guid Asset
        {
            // Asset is an alias for EntityGuid, so both always read the same value.
            get => EntityGuid;
            protected set
            {
                // The field is kept in step with the guid so content rebuilt from a
                // FieldsCollection finds the asset under "AssetGuid".
                EntityGuid = value;
                EnsureFieldValue("AssetGuid", value);
            }
        }

        ///<inheritdoc/>
        public string Description { get; protected set; }

        ///<inheritdoc/>
        public string Name { get; protected set; }

        /// <inheritdoc/>
        public ImageSource Photo
        {
            get
            {
                // The photo is loaded on first read and then cached; a null result is not cached
                // and is looked up again on the next read.
                if (m_photo == null)
                    m_photo = RetrievePhoto();
                return m_photo;
            }
        }

        /// <inheritdoc/>
        public override bool IsSerializable => true;

        /// <inheritdoc/>
        public override bool IsOnlineContent => true;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for this entity content.
        /// Use this constructor in the deserialization process.
        /// </summary>
        protected AssetContent()
        {
        }

        /// <summary>
        /// This constructor, intended to be used by the Platform assembly, returns an entity content bound to the given asset. The asset unique identifier will be serialized along with
        /// the multimedia tile to which this entity content is bound. When the multimedia page is reloaded, a new instance of this entity content connected to this content root will
        /// be created.
        /// </summary>
        /// <param name="asset">Unique identifier of the asset that the entity content is connected to.</param>
        internal AssetContent(Guid asset)
        {
            // Going through the setter stores both the guid and the "AssetGuid" field.
            Asset = asset;
        }

        /// <summary>
        /// This constructor returns an entity content bound to the given data. This data will be serialized along with
        /// the multimedia tile to which this entity content is bound. This gives the opportunity to the entity content
        /// to fetch its content root when the multimedia page is reloaded and a new instance of this entity content is created.
        /// </summary>
        /// <param name="data">Fields collection that the content root uses to retrieve its underlying entity.</param>
        internal AssetContent(FieldsCollection data) : base(data)
        {
            // A missing "AssetGuid" yields Guid.Empty, which finds no asset, so name, description
            // and photo stay empty.
            Asset = data.GetValueOrDefault<Guid>("AssetGuid");
        }
        #endregion

        #region Serialization

        /// <inheritdoc/>
        public override object SerializeSurrogate()
        {
            var data = new AssetContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <inheritdoc/>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // A surrogate of another type becomes null here, and the base call decides how that is
            // handled.
            ApplySerializationData(obj as AssetContentSerializationData);
            return this;
        }

        /// <inheritdoc/>
        public override object SerializeDragDropSurrogate()
        {
            var data = new AssetContentSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }
        #endregion

        /// <inheritdoc/>
        public override ICollection<PrefetchQueryData> Prefetch()
        {
            var lQueries = base.Prefetch();

            // Include basic properties for asset content
            lQueries.Add(new PrefetchQueryData(Asset, ValidFlags.Basic));

            return lQueries;
        }

        /// <summary>
        /// Determine the photo displayed on this content. This method needs to be overrode in parent classes.
        /// </summary>
        /// <returns>Returns the image to display, it can be null.</returns>
        protected virtual ImageSource RetrievePhoto()
        {
            var lAsset = Proxy.EntityManager.GetEntity<IBOAsset>(Asset);
            if (lAsset != null)
                return lAsset.GetPicture() ?? ImageProvider.GetImageSource(Images.LargeImage.Assets);
            return null;
        }

        /// <inheritdoc/>
        protected override void Initialize()
        {
            base.Initialize();

            var lAsset = Proxy.EntityManager.GetEntity<IBOAsset>(Asset);
            if (lAsset != null)
            {
                Name = lAsset.Name;
                Description = lAsset.Description;
            }
        }

        /// <inheritdoc/>
        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);

            var lTypedClone = clone as AssetContent;
            if (lTypedClone != null)
                lTypedClone.Asset = Asset;
        }

        /// <inheritdoc/>
        protected override void DetermineTitle()
        {
            // The title is taken generically from the field stored under "AssetGuid", so that key
            // must match the setter.
            ExtractGenericTitle("AssetGuid");
        }

        /// <inheritdoc/>
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            base.ApplyDragDropSerializationData(workspace, data);

            if (data is AssetContentSerializationDragDropData typedData)
            {
                Asset = typedData.Asset;
            }
        }

        /// <inheritdoc/>
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);
            if (data is AssetContentSerializationData typedData)
            {
                Asset = typedData.Asset;
            }
        }

        /// <inheritdoc/>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);

            if (data is AssetContentSerializationDragDropData typedData)
            {
                typedData.Asset = Asset;
            }
        }

        /// <inheritdoc/>
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);

            if (data is AssetContentSerializationData typedData)
            {
                typedData.Asset = Asset;
            }
        }
    }
}
