using System.Windows.Media;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// ShapeDefaultStyle
    /// </summary>
    public sealed class ShapeDefaultStyle
    {
        #region Fields

        /// <summary>
        /// The default fill color of a element on the map.
        /// </summary>
        public static readonly SolidColorBrush DefaultFill = Brushes.Blue;

        /// <summary>
        /// The default stroke color of a element on the map.
        /// </summary>
        public static readonly SolidColorBrush DefaultStroke = Brushes.Black;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the fill of the shape.
        /// </summary>
        /// <value>
        /// The fill.
        /// </value>
        public Brush Fill { get; set; }

        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        /// <value>
        /// The opacity.
        /// </value>
        public double Opacity { get; set; }

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        /// <value>
        /// The stroke.
        /// </value>
        public Brush Stroke { get; set; }

        /// <summary>
        /// Gets or sets the stroke thickness.
        /// </summary>
        /// <value>
        /// The stroke thickness.
        /// </value>
        public double StrokeThickness { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeDefaultStyle"/> class.
        /// </summary>
        public ShapeDefaultStyle() : this(DefaultFill, 0.6, DefaultStroke, 1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeDefaultStyle"/> class.
        /// </summary>
        /// <param name="fill">The fill.</param>
        /// <param name="opacity">The opacity.</param>
        /// <param name="stroke">The stroke.</param>
        /// <param name="strokeThickness">The stroke thickness.</param>
        public ShapeDefaultStyle(Brush fill, double opacity, Brush stroke, double strokeThickness)
        {
            // The parameterless constructor passes the shared DefaultFill and DefaultStroke with
            // opacity 0.6 and thickness 1. Brushes.Blue and Brushes.Black are frozen, so changing
            // one through Fill or Stroke throws. Clone the brush or assign a new one instead.
            Fill = fill;
            // Stored as given, with no range check here.
            Opacity = opacity;
            Stroke = stroke;
            StrokeThickness = strokeThickness;
        }
        #endregion
    }
}
