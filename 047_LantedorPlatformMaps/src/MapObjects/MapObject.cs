using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Base for every object placed on a map. Geometry setters report changes to the owning
    /// provider through Invalidate. Persistence is driven by the serializer type named in the
    /// class's MapObject attribute.
    /// </summary>
    public abstract class MapObject : Lantedor.Platform.Interfaces.Maps.IMapObject, IEquatable<Lantedor.Platform.Interfaces.Maps.IMapObject>
    {
        #region Fields

        /// <summary>
        /// Change threshold in decimal degrees. Equals also applies it to relative width and height
        /// and to rotation, not only to coordinates.
        /// </summary>
        public const double DecimalDegreeTolerance = 1e-6;
        private IWorkspace m_workspace;
        protected IDatastoreProxy m_proxy;
        private double m_latitude;
        private double m_longitude;
        private double m_relativeHeight;
        private double m_relativeWidth;
        private Guid? m_file;
        private Guid? m_link;
        private Guid? m_map;
        private string m_data;
        private double m_rotation;
        private int m_zindex;
        /// <summary>
        /// Starts true, so changes made outside a BeginUpdate/EndUpdate pair are reported as local.
        /// </summary>
        private bool m_isLocalUpdate = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the map object.
        /// </summary>
        /// <value>
        /// The type of the map object.
        /// </value>
        public abstract Guid Type { get; }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        public abstract Lantedor.Platform.Interfaces.Maps.IMapObjectView CreateView();

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>
        /// The fields.
        /// </value>
        public Synergis.Common.Interfaces.Fields.FieldsCollection Fields { get; set; }

        /// <summary>
        /// Gets or sets the file.
        /// </summary>
        /// <value>
        /// The file.
        /// </value>
        public Guid? File
        {
            get { return m_file; }
            set
            {
                // Only a real change notifies the owner. Nullable comparison treats null to null
                // as unchanged and null to a value as a change.
                if (value != m_file)
                {
                    m_file = value;
                    Invalidate(MapObjectValidFlags.File);
                }
            }
        }

        /// <summary>
        /// Gets the unique id.
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        public Guid Guid { get { return Id; } }

        /// <summary>
        /// Gets the unique id for this item.
        /// </summary>
        /// <value>
        /// The unique id for this item.
        /// </value>
        public Guid Id { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether clusters IMapObject together or display MO individually.
        /// </summary>
        /// <value>
        /// <c>true</c> if cluster IMo together; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsClusterable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether [is serializable].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is serializable]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSerializable 
        { 
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the link.
        /// </summary>
        /// <value>
        /// The link.
        /// </value>
        public Guid? Link
        {
            get { return m_link; }
            set
            {
                if (value != m_link)
                {
                    m_link = value;
                    Invalidate(MapObjectValidFlags.Link);
                }
            }
        }
        /// <summary>
        /// Gets or sets the latitude in decimal degrees.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        public double Latitude
        {
            get { return m_latitude; }
            set
            {
                // Changes within the tolerance are ignored and not reported. From 45.0, setting
                // 45.0000005 (a difference of 5e-7) keeps 45.0; setting 45.00001 stores it and
                // invalidates Position.
                if (Math.Abs(value - m_latitude) > DecimalDegreeTolerance)
                {
                    m_latitude = value;
                    Invalidate(MapObjectValidFlags.Position);
                }
            }
        }

        /// <summary>
        /// Gets the layer identifier.
        /// </summary>
        /// <returns>
        /// The layer identifier.
        /// </returns>
        public virtual Guid LayerId
        {
            get { return DefaultMapLayers.DefaultId; }
        }

        /// <summary>
        /// Gets or sets the longitude in decimal degrees.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        public double Longitude
        {
            get { return m_longitude; }
            set
            {
                if (Math.Abs(value - m_longitude) > DecimalDegreeTolerance)
                {
                    m_longitude = value;
                    Invalidate(MapObjectValidFlags.Position);
                }
            }
        }

        /// <summary>
        /// Gets or sets the map. Internal because MapItems can't change their map.
        /// </summary>
        /// <value>
        /// The map.
        /// </value>
        public Guid? Map
        {
            get { return m_map; }
            // Assigned directly with no invalidation; it is set from SetInitialParameters.
            internal set { m_map = value; }
        }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        public string Data
        {
            get { return m_data; }
            set
            {
                if (value != m_data)
                {
                    m_data = value;
                    Invalidate(MapObjectValidFlags.Metadata);
                }
            }
        }

        /// <summary>
        /// Gets the owner of this object.
        /// </summary>
        /// <value>
        /// The owner of this object.
        /// </value>
        public IMapObjectProvider Owner { get; private set; }

        /// <summary>
        /// Gets or sets the height defined as a fraction of the map height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public double RelativeHeight
        {
            get { return m_relativeHeight; }
            set
            {
                // A relative size is a fraction of the map dimension, yet it is compared with the
                // degree tolerance, so size changes of 1e-6 or less are dropped.
                if (Math.Abs(value - m_relativeHeight) > DecimalDegreeTolerance)
                {
                    m_relativeHeight = value;
                    Invalidate(MapObjectValidFlags.Rectangle);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width defined as a fraction of the map width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public double RelativeWidth
        {
            get { return m_relativeWidth; }
            set
            {
                if (Math.Abs(value - m_relativeWidth) > DecimalDegreeTolerance)
                {
                    m_relativeWidth = value;
                    Invalidate(MapObjectValidFlags.Rectangle);
                }
            }
        }

        /// <summary>
        /// Gets or sets the rotation angle.
        /// </summary>
        /// <value>
        /// The rotation.
        /// </value>
        public double Rotation
        {
            get { return m_rotation; }
            set
            {
                // Rotation is compared exactly here, while Equals compares it within the
                // tolerance.
                if (value != m_rotation)
                {
                    m_rotation = value;
                    Invalidate(MapObjectValidFlags.RotationScaleZ);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value defining the item scale.
        /// </summary>
        /// <value>
        /// The scale.
        /// </value>
        public System.Windows.Point Scale { get; set; }

        /// <summary>
        /// Gets the workspace containing this IMapObject.
        /// </summary>
        /// <value>The workspace containing this IMapObject.</value>
        public IWorkspace Workspace { get { return m_workspace; } }

        /// <summary>
        /// Gets or sets the z-index.
        /// </summary>
        /// <value>
        /// The z-index.
        /// </value>
        public int ZIndex
        {
            get
            {
                return m_zindex;
            }
            set
            {
                if (value != m_zindex)
                {
                    m_zindex = value;
                    Invalidate(MapObjectValidFlags.RotationScaleZ);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is updating.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is updating; otherwise, <c>false</c>.
        /// </value>
        protected bool IsUpdating
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapObject"/> class.
        /// </summary>
        protected MapObject()
        {
            // Every new instance gets a fresh id. SetInitialParameters or deserialized data
            // replace it when an existing object is loaded.
            Id = Guid.NewGuid();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="owner">The owner.</param>
        public void Initialize(IWorkspace workspace, IMapObjectProvider owner)
        {
            // workspace must not be null because its Proxy is read. Owner is set last, and until
            // it is set, setters change values without notifying anyone.
            m_workspace = workspace;
            Initialize(workspace.Proxy);
            Owner = owner;
        }

        /// <summary>
        /// Initializes the specified proxy.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        public void Initialize(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
        }

        /// <summary>
        /// Encapsulates the all the data updates in between. The IMapObject layer will not be notified of
        /// the changes until the EndUpdate method is called.
        /// </summary>
        /// <param name="isLocalUpdate">if set to <c>true</c> [is local update].</param>
        public void BeginUpdate(bool isLocalUpdate)
        {
            // The flag chosen here is carried by every MapUpdate raised until EndUpdate.
            m_isLocalUpdate = isLocalUpdate;
            IsUpdating = true;
        }

        /// <summary>
        /// Ends the update.
        /// </summary>
        public void EndUpdate()
        {
            // Restores the local flag so that later edits are again reported as local.
            IsUpdating = false;
            m_isLocalUpdate = true;
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        public IMapObjectView CreateView(IMapContext context)
        {
            var view = CreateView();
            // Only MapItem views receive the map id from the context; other views are returned as
            // created.
            if (view is MapItem)
            {
                ((MapItem)view).Map = context.MapId;
            }

            return view;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public virtual bool Equals(Lantedor.Platform.Interfaces.Maps.IMapObject other)
        {
            if (other == null)
            {
                return false;
            }

            // Id and Scale must match exactly and the doubles must lie within the tolerance. Two
            // objects differing by 5e-7 in latitude are therefore equal.
            return Guid == other.Guid &&
                Math.Abs(Latitude - other.Latitude) < DecimalDegreeTolerance &&
                Math.Abs(Longitude - other.Longitude) < DecimalDegreeTolerance &&
                Math.Abs(RelativeWidth - other.RelativeWidth) < DecimalDegreeTolerance &&
                Math.Abs(RelativeHeight - other.RelativeHeight) < DecimalDegreeTolerance &&
                Math.Abs(Rotation - other.Rotation) < DecimalDegreeTolerance &&
                Scale == other.Scale &&
                ZIndex == other.ZIndex;
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsValid()
        {
            // A missing or empty link counts as valid. Otherwise the linked entity must be found
            // through the proxy, so Initialize must have run first.
            var link = Link.GetValueOrDefault();
            return link == Guid.Empty || m_proxy.EntityManager.GetEntity<IBOEntity>(link) != null;
        }

        /// <summary>
        /// Prefetches data used later for serialization.
        /// </summary>
        /// <returns>
        /// The data to prefetch asynchronously via the proxy.
        /// </returns>
        public virtual IEnumerable<Epsilon.Common.Interfaces.Pages.PrefetchQueryData> Prefetch()
        {
            return null;
        }

        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="mapId">The map identifier.</param>
        /// <param name="xml">The data to use to fill the object.</param>
        public virtual void Deserialize(Guid mapId, string xml)
        {
            Type type = GetType();

            MapObjectAttribute attribute;
            // Null or empty XML, or a type without a MapObject attribute, leaves the object
            // untouched. A failure while reading is swallowed without an error.
            if (!string.IsNullOrEmpty(xml) &&
                type.TryGetFirstAttribute(out attribute))
            {
                try
                {
                    var serializer = new XmlSerializer(attribute.Serializer);
                    using (var reader = new StringReader(xml))
                    {
                        // The attribute's serializer type must derive from SerializedData; any
                        // other result is ignored.
                        var data = serializer.Deserialize(reader) as SerializedData;
                        if (data != null)
                        {
                            // Uses the proxy given to Initialize, so deserializing before
                            // Initialize passes null to overrides.
                            FillWithSerializedData(m_proxy, mapId, data);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Serializes this instance into an xml string.
        /// </summary>
        /// <param name="mapId">The map identifier.</param>
        /// <returns>
        /// The serialized instance as an XML string, or the empty string if the serialization fail.
        /// </returns>
        public virtual string Serialize(Guid mapId)
        {
            MapObjectAttribute attribute;
            if (GetType().TryGetFirstAttribute(out attribute))
            {
                try
                {
                    // Writes a bare indented fragment with no XML declaration. The empty prefix
                    // mapping suppresses the default xsi/xsd namespace attributes.
                    var settings = new XmlWriterSettings();
                    settings.OmitXmlDeclaration = true;
                    settings.Indent = true;
                    var ns = new XmlSerializerNamespaces();
                    ns.Add(string.Empty, string.Empty);

                    var serializer = new XmlSerializer(attribute.Serializer);
                    using (var sw = new StringWriter())
                    using (XmlWriter writer = XmlWriter.Create(sw, settings))
                    {
                        object data = GetSerializedData(m_proxy, mapId);
                        serializer.Serialize(writer, data, ns);
                        return sw.ToString();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Reached when the type has no MapObject attribute or any step above threw.
            return string.Empty;
        }

        /// <summary>
        /// Sets the unique id.
        /// </summary>
        /// <param name="uniqueId">The unique id.</param>
        /// <param name="mapId">The map id.</param>
        public void SetInitialParameters(Guid uniqueId, Guid? mapId)
        {
            // Bypasses the property setters, so no invalidation is raised for the id or map.
            Id = uniqueId;
            Map = mapId;
        }

        /// <summary>
        /// Gets data that will be saved to a string.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="mapId">The map identifier.</param>
        /// <returns>
        /// The serializable data or null if the current instance can't be serialized.
        /// </returns>
        protected virtual object GetSerializedData(IDatastoreProxy proxy, Guid mapId)
        {
            MapObjectAttribute attribute;
            if (GetType().TryGetFirstAttribute(out attribute))
            {
                try
                {
                    // Binds only to a public constructor of the serializer type that accepts this
                    // object. When none matches, the exception is swallowed and null is returned.
                    return Activator.CreateInstance(attribute.Serializer, this);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Fills this instance with serialized data.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="mapId">The map identifier.</param>
        /// <param name="data">The data.</param>
        protected virtual void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            if (data != null)
            {
                // Values go through the setters, so each value that changes raises its own
                // Invalidate once an owner is attached. Id is replaced by the stored one.
                Id = data.Id;
                Latitude = data.Latitude;
                Longitude = data.Longitude;
                RelativeHeight = data.Height;
                RelativeWidth = data.Width;
                Rotation = data.Rotation;
                Scale = data.Scale;
                ZIndex = data.ZIndex;
            }
        }

        /// <summary>
        /// Invalidates the specified flags.
        /// </summary>
        /// <param name="flags">The flags.</param>
        protected void Invalidate(MapObjectValidFlags flags)
        {
            // Without an owner, changes are kept but never reported.
            if (Owner != null)
            {
                Owner.Invalidate(new MapUpdate(Guid, flags, m_isLocalUpdate));
            }
        }
        #endregion

        /// <summary>
        /// The data serialized for a map object.
        /// </summary>
        public abstract class SerializedData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the id.
            /// </summary>
            /// <value>
            /// The id.
            /// </value>
            [XmlElement("Id")]
            public Guid Id { get; set; }

            /// <summary>
            /// Gets or sets the height.
            /// </summary>
            /// <value>
            /// The height.
            /// </value>
            [XmlElement("Height")]
            public double Height { get; set; }

            /// <summary>
            /// Gets or sets the latitude.
            /// </summary>
            /// <value>
            /// The latitude.
            /// </value>
            [XmlElement("Latitude")]
            public double Latitude { get; set; }

            /// <summary>
            /// Gets or sets the longitude.
            /// </summary>
            /// <value>
            /// The longitude.
            /// </value>
            [XmlElement("Longitude")]
            public double Longitude { get; set; }

            /// <summary>
            /// Gets or sets the rotation.
            /// </summary>
            /// <value>
            /// The rotation.
            /// </value>
            [XmlElement("Rotation")]
            public double Rotation { get; set; }

            /// <summary>
            /// Gets or sets the scale.
            /// </summary>
            /// <value>
            /// The scale.
            /// </value>
            [XmlElement("Scale")]
            public System.Windows.Point Scale { get; set; }

            /// <summary>
            /// Gets or sets the width.
            /// </summary>
            /// <value>
            /// The width.
            /// </value>
            [XmlElement("Width")]
            public double Width { get; set; }

            /// <summary>
            /// Gets or sets the z index.
            /// </summary>
            /// <value>
            /// The z index.
            /// </value>
            [XmlElement("ZIndex")]
            public int ZIndex { get; set; }

            #endregion

            #region Constructors

            /// <summary>
            /// Concrete serializer types need a public parameterless constructor for XmlSerializer,
            /// and a public constructor taking their map object for GetSerializedData.
            /// </summary>
            protected SerializedData()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SerializedData"/> class.
            /// </summary>
            /// <param name="mapObject">The map object.</param>
            protected SerializedData(MapObject mapObject)
            {
                // Copies the shared geometry. Field names differ from the object's: Height and
                // Width hold RelativeHeight and RelativeWidth.
                Id = mapObject.Guid;
                Latitude = mapObject.Latitude;
                Longitude = mapObject.Longitude;
                Height = mapObject.RelativeHeight;
                Width = mapObject.RelativeWidth;
                Rotation = mapObject.Rotation;
                Scale = mapObject.Scale;
                ZIndex = mapObject.ZIndex;
            }

            #endregion
        }
    }
}
