using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.Core;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// The serializer named here must stay DeviceSerializedData, because GetSerializedData casts
    /// the base result to it.
    /// </summary>
    [MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE113", EntityType.Device, typeof(DeviceSerializedData))]
    public class MODevice : MOEntity
    {
        public override Guid LayerId
        {
            get
            {
                return new Guid("{B58EC961-8673-4E09-B86C-E61654B48DAB}");
            }
        }

        public override Guid Type
        {
            get
            {
                return EntityTypeId.Device;
            }
        }

        /// <summary>
        /// Gets or sets the output behaviors.
        /// </summary>
        /// <value>
        /// The output behaviors.
        /// </value>
        public List<OutputBehaviorItem> OutputBehaviors { get; set; }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        public override IMapObjectView CreateView()
        {
            return new Device(this);
        }


        /// <summary>
        /// Fills this instance with serialized data.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="mapId">The map identifier.</param>
        /// <param name="data">The data.</param>
        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);

            var device = data as DeviceSerializedData;
            if (device != null)
            {
                // Takes the deserialized list instance itself, not a copy.
                OutputBehaviors = device.OutputBehaviors;
            }
        }

        /// <summary>
        /// Gets data that will be saved to a string.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="mapId">The map identifier.</param>
        /// <returns>
        /// The serializable data or null if the current instance can't be serialized.
        /// </returns>
        protected override object GetSerializedData(IDatastoreProxy proxy, Guid mapId)
        {
            // The base builds the data through the DeviceSerializedData(MODevice) constructor. The
            // list is then assigned again, sharing the same instance with this object.
            var data = (DeviceSerializedData)base.GetSerializedData(proxy, mapId);
            data.OutputBehaviors = OutputBehaviors;
            return data;
        }

        [XmlRoot("Device")]
        public sealed class DeviceSerializedData : EntitySerializedData
        {
            /// <summary>
            /// Gets or sets the output behaviors.
            /// </summary>
            /// <value>
            /// The output behaviors.
            /// </value>
            [XmlElement("OutputBehaviors")]
            public List<OutputBehaviorItem> OutputBehaviors { get; set; }

            public DeviceSerializedData()
            {
                // Starts empty so that XML without OutputBehaviors elements yields an empty list
                // instead of null.
                OutputBehaviors = new List<OutputBehaviorItem>();
            }

            public DeviceSerializedData(MODevice device)
                : base(device)
            {
                OutputBehaviors = device.OutputBehaviors;
            }
        }
    }
}
