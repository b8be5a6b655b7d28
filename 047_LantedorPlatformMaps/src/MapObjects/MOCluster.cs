using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Nabu.Page;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.Core;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Groups several map objects into one marker. It has no MapObject attribute, so Serialize
    /// returns an empty string and Deserialize does nothing for it.
    /// </summary>
    public class MOCluster : MapObject
    {
        /// <summary>
        /// Gets or sets the cluster diameter.
        /// </summary>
        /// <value>
        /// The diameter.
        /// </value>
        public int Diameter
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is intersect.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is intersect; otherwise, <c>false</c>.
        /// </value>
        public bool IsIntersect
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public List<IMapObject> Items
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the items bounding.
        /// </summary>
        /// <value>
        /// The items bounding.
        /// </value>
        public LatLngRectangle ItemsBounding
        {
            get;
            set;
        }

        public override Guid LayerId
        {
            get
            {
                // Clusters are drawn on their own layer, separate from the items they contain.
                return new Guid("{6ED1310F-A602-4C29-92DB-34FA69FAB725}");
            }
        }

        /// <summary>
        /// The type of the map object.
        /// </summary>
        /// <value>
        /// The type of the map object.
        /// </value>
        public override Guid Type
        {
            get { return EntityTypeId.Cluster; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MOCluster"/> class.
        /// </summary>
        public MOCluster()
            : base()
        {
            // Items starts empty rather than null. Diameter defaults to 40 and can be changed only
            // inside this class.
            Items = new List<IMapObject>();
            Diameter = 40;
        }

        public override IMapObjectView CreateView()
        {
            return new Cluster(this);
        }
    }
}
