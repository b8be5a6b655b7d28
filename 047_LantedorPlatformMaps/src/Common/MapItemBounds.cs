using System.Collections.Generic;
using System.Windows;
using Lantedor.Geometry;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// Describe the position of an item in a map.
    /// </summary>
    public class MapItemBounds
    {
        #region Properties

        /// <summary>
        /// Gets or sets the positions.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        public List<Point> Bounds { get; set; }

        /// <summary>
        /// Gets or sets the geo bounds.
        /// </summary>
        /// <value>
        /// The geo bounds.
        /// </value>
        public List<Coordinate> GeoBounds { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is geolocalized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is geolocalized; otherwise, <c>false</c>.
        /// </value>
        public bool IsGeolocalized { get; set; }
        #endregion
    }
}
