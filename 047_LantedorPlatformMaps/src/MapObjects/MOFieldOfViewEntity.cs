using System;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Adds camera-style field-of-view settings to an entity. Only ShowFieldOfView notifies the
    /// owner when changed; the other values are plain auto-properties.
    /// </summary>
    public abstract class MOFieldOfViewEntity : MOEntity
    {
        #region Fields

        private bool m_showFieldOfView;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the altitude.
        /// </summary>
        /// <value>
        /// The altitude.
        /// </value>
        public double Altitude { get; set; }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        /// <value>
        /// The angle.
        /// </value>
        public double Angle { get; set; }

        /// <summary>
        /// Gets or sets the angle of view.
        /// </summary>
        /// <value>
        /// The angle of view.
        /// </value>
        public double AngleOfView { get; set; }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <value>
        /// The distance.
        /// </value>
        public double Distance { get; set; }

        /// <summary>
        /// Gets or sets the hardware offset.
        /// </summary>
        /// <value>
        /// The hardware offset.
        /// </value>
        public double HardwareOffset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reversed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is reversed; otherwise, <c>false</c>.
        /// </value>
        public bool IsReversed { get; set; }

        /// <summary>
        /// Gets or sets the maximum distance.
        /// </summary>
        /// <value>
        /// The maximum distance.
        /// </value>
        public double MaxDistance { get; set; }

        /// <summary>
        /// Gets or sets the pan.
        /// </summary>
        /// <value>
        /// The pan.
        /// </value>
        public double Pan { get; set; }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>
        /// The field of view offset.
        /// </value>
        public double Offset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field of view should be visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if show field of view; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFieldOfView
        {
            get { return m_showFieldOfView; }
            set
            {
                if (value != m_showFieldOfView)
                {
                    m_showFieldOfView = value;
                    // Reported as a Data change so that the view can show or hide the
                    // field-of-view shape.
                    Invalidate(MapObjectValidFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the tilt.
        /// </summary>
        /// <value>
        /// The tilt.
        /// </value>
        public double Tilt { get; set; }

        public override Guid Type
        {
            get
            {
                // Overridden by the concrete camera and LPR device classes shown here.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the zoom.
        /// </summary>
        /// <value>
        /// The zoom.
        /// </value>
        public double Zoom { get; set; }


        #endregion

        public override IMapObjectView CreateView()
        {
            return null;
        }

        /// <summary>
        /// Fills this instance with serialized data.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="mapId">The map identifier.</param>
        /// <param name="data">The data.</param>
        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            // The base fills geometry first. Field-of-view values are applied only when the data
            // derives from FieldOfViewEntitySerializedData, so camera and LPR data both qualify.
            base.FillWithSerializedData(proxy, mapId, data);

            var fieldOfViewEntity = data as FieldOfViewEntitySerializedData;
            if (fieldOfViewEntity != null)
            {
                Altitude = fieldOfViewEntity.Altitude;
                Angle = fieldOfViewEntity.Angle;
                AngleOfView = fieldOfViewEntity.AngleOfView;
                Distance = fieldOfViewEntity.Distance;
                HardwareOffset = fieldOfViewEntity.HardwareOffset;
                IsReversed = fieldOfViewEntity.IsReversed;
                MaxDistance = fieldOfViewEntity.MaxDistance;
                Offset = fieldOfViewEntity.Offset;
                Pan = fieldOfViewEntity.Pan;
                // Goes through the setter, so loading a different value raises a Data invalidation
                // when an owner is attached.
                ShowFieldOfView = fieldOfViewEntity.ShowFieldOfView;
                Tilt = fieldOfViewEntity.Tilt;
                Zoom = fieldOfViewEntity.Zoom;

            }
        }

        /// <summary>
        /// Base for camera and LPR device data. Each element name below is part of the stored
        /// format, and a missing element loads as zero or false.
        /// </summary>
        [XmlRoot("FieldOfViewEntity")]
        public class FieldOfViewEntitySerializedData : EntitySerializedData
        {
            [XmlElement("Altitude")]
            public double Altitude { get; set; }

            [XmlElement("Angle")]
            public double Angle { get; set; }

            [XmlElement("AngleOfView")]
            public double AngleOfView { get; set; }

            [XmlElement("Distance")]
            public double Distance { get; set; }

            [XmlElement("HardwareOffset")]
            public double HardwareOffset { get; set; }

            [XmlElement("Offset")]
            public double Offset { get; set; }

            [XmlElement("IsReversed")]
            public bool IsReversed { get; set; }

            [XmlElement("MaxDistance")]
            public double MaxDistance { get; set; }

            [XmlElement("Pan")]
            public double Pan { get; set; }

            [XmlElement("ShowFieldOfView")]
            public bool ShowFieldOfView { get; set; }

            [XmlElement("Tilt")]
            public double Tilt { get; set; }

            [XmlElement("Zoom")]
            public double Zoom { get; set; }


            public FieldOfViewEntitySerializedData()
            {

            }

            /// <summary>
            /// Copies every field-of-view value, mirroring FillWithSerializedData so that a save
            /// followed by a load round-trips them.
            /// </summary>
            public FieldOfViewEntitySerializedData(MOFieldOfViewEntity fieldOfViewEntity)
                : base(fieldOfViewEntity)
            {
                Altitude = fieldOfViewEntity.Altitude;
                Angle = fieldOfViewEntity.Angle;
                AngleOfView = fieldOfViewEntity.AngleOfView;
                Distance = fieldOfViewEntity.Distance;
                HardwareOffset = fieldOfViewEntity.HardwareOffset;
                IsReversed = fieldOfViewEntity.IsReversed;
                Offset = fieldOfViewEntity.Offset;
                MaxDistance = fieldOfViewEntity.MaxDistance;
                Pan = fieldOfViewEntity.Pan;
                ShowFieldOfView = fieldOfViewEntity.ShowFieldOfView;
                Tilt = fieldOfViewEntity.Tilt;
                Zoom = fieldOfViewEntity.Zoom;
            }
        }
    }
}
