using System;
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers images. An image keeps its Links and also one EntityId and a Stretch mode.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("0907310E-CA60-40AD-98C1-C4B6E5D1359C", typeof(MOImage.ImageSerializedData))]
    public class MOImage : MOLink
    {
        /// <summary>
        /// Gets or sets the id of the Entity this image represents.
        /// </summary>
        public Guid EntityId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets how the image must be stretched if needed.
        /// </summary>
        public Stretch Stretch
        {
            get;
            set;
        }

        public override Guid Type
        {
            get { return EntityTypeId.Image; }
        }

        public override IMapObjectView CreateView()
        {
            return new ImageItem(this);
        }

        /// <summary>
        /// Base fields and Links are restored first. Stretch and EntityId are copied only when the
        /// data is an ImageSerializedData; for any other data they keep their current values.
        /// </summary>
        protected override void FillWithSerializedData(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);

            if (data is ImageSerializedData serializedData)
            {
                var stretch = serializedData.Stretch;
                var entityId = serializedData.Entity;
                Stretch = stretch;
                EntityId = entityId;
            }
        }

        /// <summary>
        /// The cast requires the base to return an ImageSerializedData for this object; any other
        /// type throws InvalidCastException. Stretch and Entity are written onto that result here,
        /// after the base has built it.
        /// </summary>
        protected override object GetSerializedData(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid mapId)
        {
            var serializedData = (ImageSerializedData)base.GetSerializedData(proxy, mapId);
            serializedData.Stretch = Stretch;
            serializedData.Entity = EntityId;
            return serializedData;
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("Image")]
        public sealed class ImageSerializedData : LinkSerializedData
        {
            /// <summary>
            /// Gets or sets how the image must be stretched if needed.
            /// </summary>
            [XmlElement("Stretch")]
            public Stretch Stretch
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the entity for the image.
            /// </summary>
            [XmlElement("Entity")]
            public Guid Entity
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the ImageSerializedData class.
            /// </summary>
            public ImageSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the ImageSerializedData class using an existing map item.
            /// </summary>
            /// <param name="image">The map item.</param>
            public ImageSerializedData(MOImage image) : base(image)
            {
                Entity = image.EntityId;
            }
        }

        #endregion Serialization
    }
}
