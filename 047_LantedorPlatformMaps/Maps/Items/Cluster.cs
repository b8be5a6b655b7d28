// Written from its callers (MOCluster.CreateView, MapHost, MapItem): the view of a cluster of map
// objects, which shows the events of the entities it gathers.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Items
{
    public class Cluster : MapItem
    {
        public Cluster(MOCluster cluster)
            : base(cluster)
        {
            MinWidth = cluster.Diameter;
            MinHeight = cluster.Diameter;
        }

        public override Guid Type => EntityTypeId.Cluster;

        public override Guid LayerId => MapObject.LayerId;

        public override bool CanRotate => false;

        /// <summary>The map objects gathered in the cluster.</summary>
        public List<IMapObject> Items => ((MOCluster)MapObject).Items;

        /// <summary>Whether the cluster shows the events of the entities it gathers.</summary>
        public bool MonitorEvents { get; set; }

        /// <summary>The fields of the last event shown on the cluster.</summary>
        public FieldsCollection Fields => MapObject is MapObject mapObject ? mapObject.Fields : null;

        public bool HasAlarmNotification()
        {
            return MapHost != null && MapHost.HasAlarmNotification(this);
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOCluster();
        }
    }
}
