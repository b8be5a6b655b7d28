/*
 * Models an event tile tied to an asset and resolves three ids: Asset, AccessPointGroup and
 * Source. The fields constructor reads them from the event's field collection, with fallbacks.
 * Initialize then refines them by looking up entities through Proxy, and it points Source at the
 * access point group before the base initialization runs. Commands go to the base content first
 * and then to DoorContent for the group. Asset travels through serialization, drag-drop and
 * cloning on top of the base data, but AccessPointGroup is carried only by cloning.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Lantedor.Epsilon.Common.Interfaces.Serialization;
    using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Workspace.Commands;

    /// <summary>
    /// Implements the <see cref="IAssetEventContent"/> inteface.
    /// </summary>
    [SerializationServiceSurrogate(typeof(AssetEventContentSerializationData))]
    public class AssetEventContent : EventContent, IAssetEventContent
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetEventContent" /> class.
        /// </summary>
        protected AssetEventContent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetEventContent" /> class.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="sourceContent">The source content.</param>
        internal AssetEventContent(FieldsCollection fields, IEntityContentGroup sourceContent)
            : base(fields, sourceContent)
        {
            // A missing or empty AssetGuid leaves Guid.Empty here, which triggers the fallback
            // below.
            Asset = Data.GetValueOrDefault<Guid>("AssetGuid");

            //Also include in AssetEvent Creation the fallback method
            //If AssetGuid is not present the SourceEntityGuid is used to keep backward compatibility.
            if (Asset == Guid.Empty)
            {
                Asset = Data.GetValueOrDefault<Guid>("SourceEntityGuid");
            }

            // This is read on its own, so Source still gets the raw source entity even when Asset
            // took the same value.
            Guid entitySourceGuid = Data.GetValueOrDefault<Guid>("SourceEntityGuid");
            AccessPointGroup = Data.GetValueOrDefault<Guid>("AccessPointGroupGuid");

            // The group takes priority over the raw source. For example, with AccessPointGroupGuid
            // G, SourceEntityGuid S and no AssetGuid, the result is Source = G and Asset = S.
            if (AccessPointGroup != Guid.Empty)
            {
                Source = AccessPointGroup;
            }
            else
            {
                Source = entitySourceGuid;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetEventContent" /> class.
        /// </summary>
        /// <param name="eventType">The event type.</param>
        /// <param name="source">The source.</param>
        /// <param name="sourceName">Name of the source.</param>
        /// <param name="eventTime">The event time.</param>
        /// <param name="asset">The asset</param>
        internal AssetEventContent(EventType eventType, Guid source, string sourceName,
            DateTime eventTime, Guid asset)
            : base(eventType, source, sourceName, eventTime)
        {
            // This constructor derives no group, so AccessPointGroup stays Guid.Empty until
            // Initialize resolves one.
            Source = source;
            Asset = asset;

            // Both ids are recorded in the field data under the same keys the fields constructor
            // reads.
            EnsureFieldValue("SourceEntityGuid", source);
            EnsureFieldValue("AssetGuid", asset);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the access point group guid.
        /// </summary>
        /// <value>The access point group guid.</value>
        public Guid AccessPointGroup { get; private set; }

        /// <inheritdoc />
        public bool CanTroubleshoot => !Asset.Equals(Guid.Empty);

        /// <inheritdoc />
        public Guid Asset { get; private set; }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // The base content gets the first chance at the command. DoorContent is consulted only
            // if the command is still unhandled and a group is known.
            if (!args.Handled)
            {
                base.EvaluateCommand(command, args);
            }

            if (!args.Handled && AccessPointGroup != Guid.Empty)
            {
                DoorContent.EvaluateCommand(Workspace, AccessPointGroup, command, args);
            }
        }

        /// <inheritdoc />
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // This follows the same order as EvaluateCommand, and this content is passed along to
            // DoorContent.
            if (!args.Handled)
            {
                base.ExecuteCommand(command, args);
            }

            if (!args.Handled && AccessPointGroup != Guid.Empty)
            {
                DoorContent.ExecuteCommand(Workspace, AccessPointGroup, this, command, args);
            }
        }

        /// <inheritdoc />
        public override object SerializeSurrogate()
        {
            var data = new AssetEventContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <inheritdoc />
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // An object of the wrong type is ignored, and the same instance is returned.
            var data = obj as AssetEventContentSerializationData;

            if (data != null)
            {
                ApplySerializationData(data);
            }

            return this;
        }

        /// <inheritdoc />
        public override object SerializeDragDropSurrogate()
        {
            // Drag-drop uses the XML-attributed nested class, which is separate from the data
            // contract used for normal serialization.
            var data = new AssetEventContentGroupSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        /// <inheritdoc />
        protected override void Initialize()
        {
            // If Source is itself an asset, Asset is overwritten with Source, even when the fields
            // named a different asset.
            IBOAsset entity = Proxy.EntityManager.GetEntity<IBOAsset>(Source);

            if (entity != null)
            {
                Asset = Source;
            }

            // If AccessPointGroup is not specified in the content fields we look if
            // the current source is of type 'AccessPointGroup' otherwise we use it's area.
            if (AccessPointGroup == Guid.Empty)
            {
                // This lookup uses Source before Source is redirected below, so the check applies
                // to the original source.
                IBOAccessPointGroup sourceEntity = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(Source);

                if (sourceEntity != null)
                {
                    AccessPointGroup = Source;
                }
                else if (entity != null && entity.Area != Guid.Empty)
                {
                    // The asset's area is used only when Source is an asset and is not itself a
                    // group.
                    AccessPointGroup = entity.Area;
                }
            }

            // For example, if Source is asset A located in area R, then AccessPointGroup becomes R
            // and Source becomes R. This redirection has to happen before base.Initialize so the
            // base sees the group as the source.
            if (AccessPointGroup != Guid.Empty)
            {
                Source = AccessPointGroup;
            }

            base.Initialize();
        }

        /// <inheritdoc />
        protected override void DetermineTitle()
        {
            // The title comes from the group's camera only when Source is a group with exactly one
            // camera. With zero or several cameras, or with a non-group source, the title comes
            // from Asset.
            IBOAccessPointGroup accessPointGroupEntity = Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(Source);

            if ((accessPointGroupEntity != null) && (accessPointGroupEntity.Cameras.Count == 1))
            {
                ExtractGenericTitle(accessPointGroupEntity.Cameras[0]);
            }
            else
            {
                ExtractGenericTitle(Asset);
            }
        }

        /// <inheritdoc />
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            // The base data is applied first, and Asset is read only when the data object is the
            // asset-specific drag-drop type.
            base.ApplyDragDropSerializationData(workspace, data);

            var d = data as AssetEventContentGroupSerializationDragDropData;

            if (d != null)
            {
                Asset = d.Asset;
            }
        }

        /// <inheritdoc />
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);

            var d = data as AssetEventContentGroupSerializationDragDropData;

            if (d != null)
            {
                d.Asset = Asset;
            }
        }

        /// <inheritdoc />
        protected override void CloneCore(IContent clone)
        {
            // Cloning copies Source and AccessPointGroup as well as Asset, although neither
            // serialization path stores those two.
            base.CloneCore(clone);

            var cloned = clone as AssetEventContent;

            if (cloned != null)
            {
                cloned.Source = Source;
                cloned.AccessPointGroup = AccessPointGroup;
                cloned.Asset = Asset;
            }
        }

        /// <inheritdoc />
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            // Serialization mirrors the drag-drop path, with the base first and then Asset for the
            // matching type only.
            base.ApplySerializationData(data);

            var d = data as AssetEventContentSerializationData;

            if (d != null)
            {
                Asset = d.Asset;
            }
        }

        /// <inheritdoc />
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);

            var d = data as AssetEventContentSerializationData;

            if (d != null)
            {
                d.Asset = Asset;
            }
        }

        #endregion

        /// <summary>
        /// DataContract of the content.
        /// </summary>
        [DataContract(Name = nameof(AssetEventContent), Namespace = "Lantedor.Epsilon.SecurityDesk.Contents")]
        [SerializationServiceSurrogate(typeof(AssetEventContent))]
        protected class AssetEventContentSerializationData : EventContentSerializationData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the assocaited asset.
            /// </summary>
            /// <value>The assocaited asset.</value>
            [DataMember(Name = nameof(Asset))]
            public Guid Asset { get; set; }

            #endregion
        }

        /// <summary>
        /// DataContract use for the drag and drop of the content.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(AssetEventContent))]
        [XmlType(nameof(AssetEventContent))]
        public class AssetEventContentGroupSerializationDragDropData : EventContentGroupSerializationDragDropData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the associated asset.
            /// </summary>
            /// <value>The associated asset.</value>
            [XmlAttribute(nameof(Asset))]
            public Guid Asset { get; set; }

            #endregion
        }
    }
}
