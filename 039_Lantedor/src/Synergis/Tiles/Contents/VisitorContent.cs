using Lantedor.AccessControl.Interfaces.Contents;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Windows.Data.FileCache;
using Lantedor.Utils;
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// A content referencing an entity of type <see cref="Lantedor.Sentinel.Common.Enumerations.EntityType.Visitor"/>.
    /// </summary>
    [SerializationServiceSurrogate(typeof(VisitorContent.VisitorContentSerializationData))]
    public class VisitorContent : CardholderContent, IVisitorContent
    {
        #region Properties

        /// <summary>
        /// Gets the unique identifier of the cardholder referenced by the content. 
        /// </summary>
        /// <value>
        /// Always <see cref="Guid.Empty"/>, since a visitor content references no cardholder.
        /// </value>
        public override Guid Cardholder
        {
            get
            {
                // Returning empty keeps base cardholder logic from treating this visitor as a
                // cardholder, while the visitor itself lives in EntityGuid.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Gets the unique identifier of the visitor referenced by the content.
        /// </summary>
        public Guid Visitor
        {
            // Visitor is only a view over EntityGuid, so setting either one changes both.
            get { return EntityGuid; }
            private set { EntityGuid = value; }
        }

        #endregion

        #region Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VisitorContent"/> class.
        /// </summary>
        protected VisitorContent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisitorContent"/> class.
        /// </summary>
        /// <param name="data">The data used to initialize the content.</param>
        internal VisitorContent(FieldsCollection data) : base(data)
        {
            // The guest key is read first; a row without it or with an empty value falls back to
            // the cardholder key, so the visitor GUID is empty only when both are missing or
            // empty.
            Visitor = data.GetValueOrDefault<Guid>("GuestGuid");
            if(Visitor == Guid.Empty)
                Visitor = data.GetValueOrDefault<Guid>("CardholderGuid");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisitorContent"/> class.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        internal VisitorContent(Guid visitor)
        {
            Visitor = visitor;
        }

        #endregion

        #region ITileContent, IContentWithSerializationSurrogate

        /// <summary>
        /// Creates an object that represents serializable data to store and load the content.
        /// </summary>
        /// <returns>
        /// Serializable object that represents content state.
        /// </returns>
        public override object SerializeSurrogate()
        {
            var serializationData = new VisitorContentSerializationData();
            FillSerializationData(serializationData);
            return serializationData;
        }

        /// <summary>
        /// Deserialize an object that represents serializable data to store and load the content.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="obj">The object to deserialize.</param>
        /// <returns>
        /// Serializable object that represents content state.
        /// </returns>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // A null or foreign object arrives here as null; the base still runs and the visitor
            // GUID is left unchanged.
            ApplySerializationData(obj as VisitorContentSerializationData);
            return this;
        }

        /// <summary>
        /// Creates an object that represents serialisable data to store and load the content.
        /// </summary>
        /// <returns>
        /// Serializable object that represents content state.
        /// </returns>
        public override object SerializeDragDropSurrogate()
        {
            var serializationData = new VisitorContentSerializationDragDropData();
            FillDragDropSerializationData(serializationData);
            return serializationData;
        }
        #endregion

        #region ITile

        /// <summary>
        /// Initializes the tile, once its <see cref="Content"/> property has been defined.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Name and Description stay as the base set them when the visitor can't be found.
            var visitor = Proxy.VisitorManager.GetVisitor(Visitor);
            if (visitor != null)
            {
                Name = string.Format(TLanguage.GetString(3602), visitor.FirstName, visitor.LastName);
                Description = visitor.Description;

                // When the visitor is also an IBOVisitor, its Description replaces the one read
                // just above.
                var boVisitor = visitor as IBOVisitor;
                if (boVisitor != null)
                {
                    Description = boVisitor.Description;
                }
            }
        }

        #endregion

        #region IContent

        /// <summary>
        /// Clones the content, but leaves out some attributes (like the title tile, the minimized title, etc.).
        /// </summary>
        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);

            // Clones of another type still get the base attributes but no visitor GUID.
            var visitorContent = clone as VisitorContent;
            if (visitorContent != null)
            {
                visitorContent.Visitor = Visitor;
            }
        }

        #endregion

        #region ExpandableContent

        /// <summary>
        /// Determines the content's tile title based on the content configuration.
        /// </summary>
        protected override void DetermineTitle()
        {
            // Title is cleared first so a missing proxy or visitor leaves an empty title rather
            // than one from an earlier visitor.
            Title = string.Empty;
            if (Proxy == null)
                return;

            var visitor = Proxy.VisitorManager.GetVisitor(Visitor);
            if (visitor != null)
            {
                Title = string.Format(TLanguage.GetString(3602), visitor.FirstName, visitor.LastName);
            }

            // FullPathTitle is set even when the visitor lookup fails, so both titles are then
            // empty.
            FullPathTitle = Title;
        }

        #endregion

        #region CardholderContent

        /// <summary>
        /// Retrieves the photo of the visitor in a background thread.
        /// </summary>
        protected override void RetrievePhoto()
        {
            var visitor = Proxy.VisitorManager.GetVisitor(Visitor);
            if (visitor != null)
            {
                // The dispatcher is read here, on the caller's thread, because the queued work
                // runs elsewhere and must post the photo back to this one.
                var dispatcher = Dispatcher;

                FileCacheQueueManager.Enqueue(() =>
                {
                    ImageSource imgSource = null;

                    try
                    {
                        // The image is disposed once converted, so the bitmap source must not
                        // depend on it afterwards.
                        using (Image image = Proxy.FileCacheManager.GetVisitorPicture(visitor.Guid, visitor.Picture))
                        {
                            if (image != null)
                            {
                                imgSource = image.ToBitmapSource();
                            }
                        }
                    }
                    catch (OutOfMemoryException)
                    {
                        /* Ignore */
                    }

                    // A failed load, a missing picture or an out-of-memory error all fall back to
                    // the stock visitor image.
                    if (imgSource == null)
                    {
                        imgSource = Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Images.LargeImage.Visitor);
                    }

                    // Freezing is needed because the source is made on a worker thread but
                    // assigned on the dispatcher thread; an unfrozen source would throw when used
                    // there.
                    if (imgSource != null)
                    {
                        //Permit this ImageSource to be shared across threads
                        imgSource.Freeze();
                    }


                    // With no dispatcher the photo is never set and the loaded image is dropped.
                    if (dispatcher != null)
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Normal,
                            new ThreadStart(() =>
                            {
                                Photo = imgSource;
                            }));
                    }
                });
            }
        }

        #endregion

        #region IValidable

        /// <summary>
        /// Validates if the content can be displayed or used.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Looks the visitor up on every read, so validity follows the current proxy state;
                // this throws if Proxy is null.
                return Proxy.VisitorManager.GetVisitor(Visitor) != null;
            }
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Applies the specified data to this instance.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="data">The serialization data to apply to the content.</param>
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            base.ApplyDragDropSerializationData(workspace, data);

            // Data of another type applies only the base fields and keeps the current visitor.
            var content = data as VisitorContentSerializationDragDropData;
            if (content != null)
            {
                Visitor = content.Visitor;
            }
        }

        /// <summary>
        /// Applies the specified data to this instance.
        /// </summary>
        /// <param name="data">The serialization data to apply to the content.</param>
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);

            var content = data as VisitorContentSerializationData;
            if (content != null)
            {
                Visitor = content.Visitor;
            }
        }

        /// <summary>
        /// Updates the specified data from this instance.
        /// </summary>
        /// <param name="data">The serialization data to update from the content.</param>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);

            var content = data as VisitorContentSerializationDragDropData;
            if (content != null)
            {
                content.Visitor = Visitor;
            }
        }

        /// <summary>
        /// Updates the specified data from this instance.
        /// </summary>
        /// <param name="data">The serialization data to update from the content.</param>
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);

            var content = data as VisitorContentSerializationData;
            if (content != null)
            {
                content.Visitor = Visitor;
            }
        }

        #endregion

        #endregion

        #region Serialization Class

        /// <summary>
        /// Serialization data structure for <see cref="VisitorContent"/>.
        /// </summary>
        [DataContract(Name = "VisitorContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
        [SerializationServiceSurrogate(typeof(VisitorContent))]
        protected class VisitorContentSerializationData : CardholderContentSerializationData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the visitor.
            /// </summary>
            /// <value>
            /// The visitor.
            /// </value>
            [DataMember(Name = nameof(Visitor))]
            public Guid Visitor { get; set; }

            #endregion

            #region Methods

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="VisitorContentSerializationData"/> class.
            /// </summary>
            public VisitorContentSerializationData()
            {
            }
            #endregion

            #endregion

        }

        /// <summary>
        /// Serialization data structure for <see cref="VisitorContent"/>.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(VisitorContent))]
        [XmlType("VisitorContent")]
        public class VisitorContentSerializationDragDropData : CardholderContentSerializationDragDropData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the visitor, stored in the cardholder field.
            /// </summary>
            /// <value>
            /// The visitor.
            /// </value>
            [XmlIgnore]
            public Guid Visitor
            {
                // Drag-drop data carries the visitor in the inherited Cardholder field, and this
                // property is XmlIgnore so the GUID is written to XML only once, under that field.
                get { return Cardholder; }
                set { Cardholder = value; }
            }

            #endregion

            #region Methods

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="VisitorContentSerializationDragDropData"/> class.
            /// </summary>
            public VisitorContentSerializationDragDropData()
            {
            }
            #endregion

            #endregion

        }

        #endregion
    }
}
