using System;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// The serializer named here must remain CameraSerializedData, because FillWithSerializedData
    /// casts to it for the camera flags.
    /// </summary>
    [MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE1E6", EntityType.Camera, typeof(CameraSerializedData))]
    public class MOCamera : MOFieldOfViewEntity
    {
        public override Guid LayerId
        {
            get
            {
                return new Guid("{4C3AD830-61B2-43C4-BD71-36E5AA4ED7FB}");
            }
        }
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether motions activity indicator are showed.
        /// </summary>
        /// <value>
        /// <c>true</c> if show motion; otherwise, <c>false</c>.
        /// </value>
        public bool ShowMotion
        {
            // Plain auto-property: changing it raises no invalidation, unlike ShowFieldOfView.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether recording activity indicator are showed.
        /// </summary>
        /// <value>
        /// <c>true</c> if show recording; otherwise, <c>false</c>.
        /// </value>
        public bool ShowRecording
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Gets the type of the map object.
        /// </summary>
        /// <value>
        /// The type of the map object.
        /// </value>
        public override Guid Type
        {
            get
            {
                return EntityTypeId.Camera;
            }
        }

        #region Methods

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        public override IMapObjectView CreateView()
        {
            return new Camera(this);
        }

        /// <summary>
        /// Fills this instance with serialized data.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="mapId">The map identifier.</param>
        /// <param name="data">The data.</param>
        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            // The base fills geometry and field-of-view values first. The camera flags are applied
            // only when the data really is CameraSerializedData, so other data leaves them as they
            // were.
            base.FillWithSerializedData(proxy, mapId, data);

            var camera = data as CameraSerializedData;
            if (camera != null)
            {
                ShowMotion = camera.ShowMotion;
                ShowRecording = camera.ShowRecording;
            }
        }
        #endregion

        [XmlRoot("Camera")]
        public sealed class CameraSerializedData : FieldOfViewEntitySerializedData
        {
            /// <summary>
            /// Element names are the stored format; renaming one makes existing XML load it as
            /// false.
            /// </summary>
            [XmlElement("ShowMotion")]
            public bool ShowMotion
            {
                get;
                set;
            }

            [XmlElement("ShowRecording")]
            public bool ShowRecording
            {
                get;
                set;
            }

            public CameraSerializedData()
            {
            }

            public CameraSerializedData(MOCamera camera)
                : base(camera)
            {
                ShowMotion = camera.ShowMotion;
                ShowRecording = camera.ShowRecording;
            }
        }
    }
}
