/*
 * Declares the LPR device as a field-of-view entity with its own layer id and the LPR device type.
 * Overriding CreateView replaces the base's null view with an LprDevice view. Its data class
 * derives from the field-of-view data, so the base FillWithSerializedData copies pan, tilt, zoom
 * and the other view values on load.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("38DA933C-2B98-4B99-ADA4-A7DD2EF87CD2", EntityType.LPRCamera, typeof(LprDeviceSerializedData))]
    public class MOLprDevice : MOFieldOfViewEntity
    {

        public override Guid LayerId
        {
            get
            {
                return new Guid("{52BEB288-0162-42DE-B535-A0868C0189DA}");
            }
        }

        public override Guid Type
        {
            get { return EntityTypeId.LPRDevice; }
        }

        public override IMapObjectView CreateView()
        {
            return new LprDevice(this);
        }

        [XmlRoot("LprDevice")]
        public sealed class LprDeviceSerializedData : FieldOfViewEntitySerializedData
        {
            public LprDeviceSerializedData()
            {
            }

            public LprDeviceSerializedData(MOLprDevice lprDevice)
                : base(lprDevice)
            {
            }
        }
    }
}
