using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Drawing;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Registers text items. Text keeps its own brushes, font and state colours rather than
    /// deriving from MOShape.
    /// </summary>
    [Lantedor.Platform.Maps.Common.MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE118", typeof(MOText.TextSerializedData))]
    public class MOText : MOLink
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the background of this Text item.
        /// </summary>
        public Brush Background
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the border brush of this Text item.
        /// </summary>
        public Brush BorderBrush
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the border thickness of this text item.
        /// </summary>
        public Thickness BorderThickness
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the id of the Entity this text represents.
        /// </summary>
        public Guid EntityId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the the font family of this Text item.
        /// </summary>
        public FontFamily FontFamily
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font style of this Text item.
        /// </summary>
        public FontStyle FontStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font weight of this Text item.
        /// </summary>
        public FontWeight FontWeight
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font size of this Text item.
        /// </summary>
        public double FontSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the foreground of this Text item.
        /// </summary>
        public Brush Foreground
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the shadow is displayed for this Text item.
        /// </summary>
        public bool IsShadowDisplayed
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the opacity of this Text item.
        /// </summary>
        public double Opacity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether this Text item displays the Entities states.
        /// </summary>
        public List<MapItemStateColor> StateColors
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text of this Text item.
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text alignment of this Text item.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text decorations of this Text item.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the MapItems type guid.
        /// </summary>
        public override Guid Type
        {
            get { return EntityTypeId.Text; }
        }
        #endregion

        /// <summary>
        /// Gets the custom MapItem for this entity.
        /// </summary>
        /// <returns>A reference to the custom interface, null if no custom interface exists.</returns>
        public override IMapObjectView CreateView()
        {
            return new TextItem(this);
        }

        /// <summary>
        /// Links are restored by the base first. All text fields are replaced only when the data is
        /// a TextSerializedData; for any other data they keep their current values.
        /// </summary>
        protected override void FillWithSerializedData(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);

            if (data is TextSerializedData serializedData)
            {
                // Background and border are stored as ARGB integers, and Foreground as a Color
                // value. Each brush is frozen and so cannot be modified afterwards; assign a new
                // brush to change a colour.
                Background = new SolidColorBrush(Lantedor.Drawing.ColorExtensions.FromArgb(serializedData.Background));
                Background.Freeze();

                BorderBrush = new SolidColorBrush(Lantedor.Drawing.ColorExtensions.FromArgb(serializedData.BorderColor));
                BorderBrush.Freeze();

                BorderThickness = serializedData.BorderThickness;
                // Saved data must carry a font family name. The WPF FontFamily constructor rejects
                // null.
                FontFamily = new FontFamily(serializedData.FontFamily);
                FontSize = serializedData.FontSize;
                // Only italic or normal style, and bold or normal weight, survive a round trip.
                // Oblique text reloads as Normal, and a weight such as SemiBold reloads as Normal.
                FontStyle = serializedData.FontIsItalic ? FontStyles.Italic : FontStyles.Normal;
                FontWeight = serializedData.FontIsBold ? FontWeights.Bold : FontWeights.Normal;

                // Foreground is rebuilt from the stored Color directly, not through
                // ColorExtensions.
                Foreground = new SolidColorBrush(serializedData.Foreground);
                Foreground.Freeze();

                Opacity = serializedData.Opacity;
                Text = serializedData.Text;
                TextAlignment = serializedData.TextAlignment;
                // The deserialized decoration collection itself is kept and frozen. It must not be
                // null, and once frozen it cannot be edited in place.
                TextDecorations = serializedData.TextDecorations;
                TextDecorations.Freeze();

                EntityId = serializedData.Entity;
                StateColors = serializedData.StateColors;
                // The shadow flag is read from the element named on its serialized property.
                IsShadowDisplayed = serializedData.IsShadowDisplayed;
            }
        }

        #region Serialization
        /// <summary>
        /// This class handles the serialization of the object.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("TextItem")]
        public sealed class TextSerializedData : LinkSerializedData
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
            /// Gets or sets the entity for the text.
            /// </summary>
            [XmlElement("Entity")]
            public Guid Entity
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the font family.
            /// </summary>
            [XmlElement("FontFamily")]
            public string FontFamily
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the font weight (bold).
            /// </summary>
            [XmlElement("FontIsBold")]
            public bool FontIsBold
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the font slant (italic).
            /// </summary>
            [XmlElement("FontIsItalic")]
            public bool FontIsItalic
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the font size.
            /// </summary>
            [XmlElement("FontSize")]
            public double FontSize
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the foreground.
            /// </summary>
            [XmlElement("Foreground")]
            public Color Foreground
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets if the text item's shadow is displayed or not.
            /// </summary>
            [XmlElement("IsShadowDisplaywed")]
            public bool IsShadowDisplayed
            {
                // The element name given on this property is what saved documents contain.
                // Changing it would make earlier saved items load with the shadow off, because
                // XmlSerializer leaves a missing bool false.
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
            /// Gets or sets whether this text item displays the Entities states.
            /// </summary>
            [XmlElement("StateColors")]
            public List<MapItemStateColor> StateColors
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the text.
            /// </summary>
            [XmlElement("Text")]
            public string Text
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the text alignment.
            /// </summary>
            [XmlElement("TextAlignment")]
            public TextAlignment TextAlignment
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the text decorations (underline, strikethrough, etc...).
            /// </summary>
            [XmlElement("TextDecorations")]
            public TextDecorationCollection TextDecorations
            {
                get;
                set;
            }

            /// <summary>
            /// Initializes a new instance of the TextSerializedData class.
            /// </summary>
            public TextSerializedData()
            { }

            /// <summary>
            /// Initializes a new instance of the TextSerializedData class using an existing text item.
            /// </summary>
            /// <param name="text">The text item.</param>
            public TextSerializedData(MOText text) : base(text)
            {
                // Only solid colour brushes are recorded. Any other brush kind leaves Background
                // at its default 0, and the same applies to the border below.
                SolidColorBrush background = text.Background as SolidColorBrush;
                if (background != null)
                {
                    Background = background.Color.ToArgb();
                }

                SolidColorBrush borderBrush = text.BorderBrush as SolidColorBrush;
                if (borderBrush != null)
                {
                    BorderColor = borderBrush.Color.ToArgb();
                }

                BorderThickness = text.BorderThickness;
                // Requires FontFamily to be set, because its Source name is what gets stored.
                FontFamily = text.FontFamily.Source;
                FontSize = text.FontSize;
                // Only an exact match with Bold or Italic is recorded; every other weight or style
                // is saved as false.
                FontIsBold = text.FontWeight == FontWeights.Bold;
                FontIsItalic = text.FontStyle == FontStyles.Italic;

                // A foreground that is not a solid brush leaves Foreground at its default Color
                // value.
                SolidColorBrush foreground = (text.Foreground as SolidColorBrush);
                if (foreground != null)
                {
                    Foreground = foreground.Color;
                }

                Opacity = text.Opacity;
                Text = text.Text;
                TextAlignment = text.TextAlignment;
                // The decoration collection, like StateColors below, is shared by reference with
                // the text item, not copied.
                TextDecorations = text.TextDecorations;
                Entity = text.EntityId;
                StateColors = text.StateColors;
                // Stored under the element name declared on IsShadowDisplayed.
                IsShadowDisplayed = text.IsShadowDisplayed;
            }
        }
        #endregion
    }
}
