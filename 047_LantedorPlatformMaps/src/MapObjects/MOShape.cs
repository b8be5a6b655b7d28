using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Xml.Serialization;
using Lantedor.Drawing;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Directory.Proxy.Helpers;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Base class for our shape map items: polygons, ellipses, rectangles, lines.
    /// </summary>
    public abstract class MOShape : MOLink
    {
        #region Public Properties

        /// <summary>
        /// The background brush for this map item.
        /// </summary>
        public Brush Background
        {
            get;
            set;
        }

        /// <summary>
        /// If true, this map item blocks the Field Of View of Sensors and Video Units.
        /// </summary>
        public bool BlockFieldOfView
        {
            get;
            set;
        }

        /// <summary>
        /// The border brush for this map item.
        /// </summary>
        public Brush BorderBrush
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the border thickness this map item.
        /// </summary>
        public Thickness BorderThickness
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bounded Entity.
        /// </summary>
        public Guid EntityId
        {
            get;
            set;
        }

        /// <summary>
        /// The opacity of the map item.
        /// </summary>
        public double Opacity
        {
            get;
            set;
        }

        /// <summary>
        /// The location(s) of the item on the map.
        /// </summary>
        public List<Point> Points
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the list of states and associated colors for the Entity displayed by this item.
        /// </summary>
        public List<MapItemStateColor> StateColors
        {
            get;
            set;
        }
        #endregion


        /// <summary>
        /// Initializes a new instance of the MOShape class.
        /// </summary>
        protected MOShape()
        {
            // New shapes start fully opaque. Loading overwrites this with the saved value, so a
            // saved 0 gives an invisible shape.
            Opacity = 1;
        }

        /// <summary>
        /// Links are restored by the base first. The shape fields are replaced only when the data
        /// is a ShapeSerializedData.
        /// </summary>
        protected override void FillWithSerializedData(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);

            if (data is ShapeSerializedData serializedData)
            {
                // Colours are stored as 32-bit ARGB integers. The brush is frozen, which makes it
                // immutable in WPF. To change the colour later, assign a new brush; modifying this
                // one throws.
                Background = new SolidColorBrush(ColorExtensions.FromArgb(serializedData.Background));
                Background.Freeze();

                BorderBrush = new SolidColorBrush(ColorExtensions.FromArgb(serializedData.BorderColor));
                BorderBrush.Freeze();

                BorderThickness = serializedData.BorderThickness;
                BlockFieldOfView = serializedData.BlockFieldOfView;
                Opacity = serializedData.Opacity;
                // Points and StateColors take the deserialized lists by reference, not as copies.
                Points = serializedData.Points;
                // Loading fills EntityId from the saved Entity element.
                EntityId = serializedData.Entity;
                StateColors = serializedData.StateColors;
            }
        }

        #region Serialization

        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        public abstract class ShapeSerializedData : LinkSerializedData
        {
            /// <summary>
            /// Gets or sets the background.
            /// </summary>
            [XmlElement("Background")]
            public Int32 Background
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets whether this shape blocks the field of view of sensors and video units or not.
            /// </summary>
            [XmlElement("BlockFieldOfView")]
            public bool BlockFieldOfView
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the border color.
            /// </summary>
            [XmlElement("BorderColor")]
            public Int32 BorderColor
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the border thickness.
            /// </summary>
            [XmlElement("BorderThickness")]
            public Thickness BorderThickness
            {
                get;
                set;
            }
            
            /// <summary>
            /// Gets or sets the entity for the shape.
            /// </summary>
            [XmlElement("Entity")]
            public Guid Entity
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the opacity.
            /// </summary>
            [XmlElement("Opacity")]
            public double Opacity
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the points.
            /// </summary>
            [XmlElement("Points")]
            public List<Point> Points
            {
                get;
                set;
            }

            /// <summary>
            /// Gets and sets the state colors for this shape.
            /// </summary>
            [XmlElement("StateColors")]
            public List<MapItemStateColor> StateColors
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the ShapeSerializedData class.
            /// </summary>
            protected ShapeSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the ShapeSerializedData class using an existing shaped map item.
            /// </summary>
            /// <param name="shape">The map item.</param>
            protected ShapeSerializedData(MOShape shape)
                : base(shape)
            {
                // Only solid colour brushes are recorded. Any other brush kind leaves Background
                // at its default 0, and the same applies to the border below.
                SolidColorBrush background = shape.Background as SolidColorBrush;
                if (background != null)
                {
                    Background = background.Color.ToArgb();
                }

                SolidColorBrush borderBrush = shape.BorderBrush as SolidColorBrush;
                if (borderBrush != null)
                {
                    BorderColor = borderBrush.Color.ToArgb();
                }

                BorderThickness = shape.BorderThickness;
                BlockFieldOfView = shape.BlockFieldOfView;
                // Entity is written from Link, while loading places it into EntityId.
                Entity = shape.Link.GetValueOrDefault();
                Opacity = shape.Opacity;
                // Points and StateColors are shared by reference with the shape, so changing the
                // shape's lists before writing also changes this data.
                Points = shape.Points;
                StateColors = shape.StateColors;
            }
        }

        #endregion Serialization
    }
}
