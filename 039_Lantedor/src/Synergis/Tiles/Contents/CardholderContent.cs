using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.AccessControl.Interfaces.Contents;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.FileCache;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents a <see cref="EntityContent"/> that gets connected to a camera <see cref="ITile"/> or
    /// a browser <see cref="ITile"/>, will display the photo of the cardholder <see cref="EntityContent"/>
    /// </summary>
    [SerializationServiceSurrogate(typeof(CardholderContentSerializationData))]
    public class CardholderContent : EntityContent, ICardholderContent
    {
        [DataContract(Name = "CardholderContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        [SerializationServiceSurrogate(typeof(CardholderContent))]
        protected class CardholderContentSerializationData : TileContentSerializationData
        {
            [DataMember(Name = "Cardholder")]
            public Guid Cardholder { get; set; }
        }
        [SerializationDragDropServiceSurrogate(typeof(CardholderContent))]
        [XmlType("CardholderContent")]
        public class CardholderContentSerializationDragDropData : ContentSerializationDragDropData
        {
            /// <summary>
            /// Gets or sets the cardholder.
            /// </summary>
            [XmlAttribute(nameof(Cardholder))]
            public Guid Cardholder { get; set; }
        }

        // Public properties
        public static readonly DependencyProperty PhotoProperty = DependencyProperty.Register("Photo", typeof(ImageSource), typeof(CardholderContent), new PropertyMetadata(null));

        #region Public Properties
        /// <summary>
        /// Cardholder unique id.
        /// </summary>
        public virtual Guid Cardholder
        {
            // Cardholder is an alias for EntityGuid; the private setter keeps the "CardholderGuid"
            // field in step.
            get => EntityGuid;
            private set
            {
                EntityGuid = value;
                EnsureFieldValue("CardholderGuid", value);
            }
        }

        /// <inheritdoc/>
        public string Description { get; protected set; }

        /// <inheritdoc/>
        public string Name { get; protected set; }

        /// <inheritdoc/>
        public ImageSource Photo
        {
            get => (ImageSource)GetValue(PhotoProperty);
            set => SetValue(PhotoProperty, value);
        }

        /// <inheritdoc/>
        public override bool IsSerializable => true;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for this entity content.
        /// Use this constructor in the deserialization process.
        /// </summary>
        protected CardholderContent()
        {
        }

        /// <summary>
        /// This constructor returns an entity content bound to the given data. This data will be serialized along with
        /// the multimedia tile to which this entity content is bound. This gives the opportunity to the entity content
        /// to fetch its content root when the multimedia page is reloaded and a new instance of this entity content is created.
        /// </summary>
        /// <param name="data">Fields collection that the content root uses to retrieve its underlying entity.</param>
        internal CardholderContent(FieldsCollection data)
            : base(data)
        {
            // A missing "CardholderGuid" yields Guid.Empty, so no cardholder is found and the
            // photo stays null.
            Cardholder = data.GetValueOrDefault<Guid>("CardholderGuid");
        }

        /// <summary>
        /// This constructor, inteded to be used by the Platform assembly, returns an entity content bound to the given cardHolder.
        /// The cardHolder unique identifier will be serialized along with the multimedia tile to which this entity content is bound.
        /// When the multimedia page is reloaded, a new instance of this entity content connected to this content root will be created.
        /// </summary>
        /// <param name="cardholder">Unique identifier of the cardHolder that the entity content is connected to.</param>
        internal CardholderContent(Guid cardholder)
        {
            Cardholder = cardholder;
        }

        #endregion

        #region Serialization

        /// <inheritdoc/>
        public override object SerializeSurrogate()
        {
            var data = new CardholderContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <inheritdoc/>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            ApplySerializationData(obj as CardholderContentSerializationData);
            return this;
        }

        /// <inheritdoc/>
        public override object SerializeDragDropSurrogate()
        {
            var data = new CardholderContentSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        #endregion

        /// <inheritdoc/>
        protected override void Initialize()
        {
            base.Initialize();

            IBOCardholder iboCardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(Cardholder);
            if (iboCardholder != null)
            {
                // The display name is built from a localized format string with first name then
                // last name as arguments.
                Name = string.Format(TLanguage.GetString(3602), iboCardholder.FirstName, iboCardholder.LastName);
                Description = iboCardholder.Description;
            }

            // The photo is requested after name and description are set and arrives later on the
            // dispatcher.
            RetrievePhoto();
        }

        /// <inheritdoc/>
        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);

            var lTypedClone = clone as CardholderContent;
            if (lTypedClone != null)
            {
                lTypedClone.Cardholder = Cardholder;
            }
        }

        /// <inheritdoc/>
        protected override void DetermineTitle()
        {
            // Without a proxy the title is left untouched instead of being cleared.
            if (Proxy == null) return;

            Title = string.Empty;
            // Attempt retrieves cardholder.
            IBOCardholder lAsset = Proxy.EntityManager.GetEntity<IBOCardholder>(Cardholder);
            if (lAsset != null)
            {
                Title = string.Format(TLanguage.GetString(3602), lAsset.FirstName, lAsset.LastName);
                LogicalId = lAsset.LogicalID;
            }
            // FullPathTitle follows Title, so it becomes empty when the cardholder is not found.
            FullPathTitle = Title;
        }

        /// <summary>
        /// Determine the photo displayed on this content and assigns it to <see cref="Photo"/> asynchronously.
        /// </summary>
        protected virtual void RetrievePhoto()
        {
            if (Proxy == null) return;

            var lCardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(Cardholder);
            if (lCardholder != null)
            {
                // The dispatcher is captured on the owning thread because the queued work runs
                // elsewhere and must hand the photo back to it.
                var lDispatcher = Dispatcher;
                FileCacheQueueManager.Enqueue(() =>
                {
                    ImageSource lPhoto = null;
                    try
                    {
                        // An out-of-memory failure while decoding the picture is swallowed and
                        // treated as having no picture.
                        lPhoto = lCardholder.GetPicture();
                    }
                    catch (OutOfMemoryException) { }

                    if (lPhoto == null)
                    {
                        // A cardholder without a usable picture shows the generic cardholder
                        // image.
                        lPhoto = ImageProvider.GetImageSource(Images.LargeImage.Cardholder);
                    }

                    // Freezing makes the image usable from the dispatcher thread; an unfrozen
                    // image made on the queue thread cannot be read by the UI.
                    lPhoto?.Freeze();

                    lDispatcher?.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // Photo is a dependency property, so it is set only through the owner's
                        // dispatcher.
                        Photo = lPhoto;
                    }));
                });
            }

        }

        /// <inheritdoc/>
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            base.ApplyDragDropSerializationData(workspace, data);

            if (data is CardholderContentSerializationDragDropData typedData)
            {
                Cardholder = typedData.Cardholder;
            }
        }

        /// <inheritdoc/>
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);
            // A mismatched surrogate type leaves Cardholder unchanged after the base data is
            // applied.
            if (data is CardholderContentSerializationData typedData)
            {
                Cardholder = typedData.Cardholder;
            }
        }

        /// <inheritdoc/>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);

            if (data is CardholderContentSerializationDragDropData typedData)
            {
                typedData.Cardholder = Cardholder;
            }
        }

        /// <inheritdoc/>
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);

            if (data is CardholderContentSerializationData typedData)
            {
                typedData.Cardholder = Cardholder;
            }
        }
    }
}
