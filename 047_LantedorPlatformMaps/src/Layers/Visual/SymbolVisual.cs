namespace Lantedor.Platform.Maps.Layers.Visual
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Lantedor.Geometry;
    using Lantedor.Mapping.Interface;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;

    /// <summary>
    /// Map symbol visual class
    /// </summary>
    public sealed class SymbolVisual : KmlVisual, IVisualIdentity
    {
        #region Private vars
        private readonly MapSymbol m_symbol;
        /// <summary>
        /// This stays null until the first background load finishes. Until then, each visible
        /// render starts a load.
        /// </summary>
        private ImageSource m_imageSource;

        /// <summary>
        /// Dictionary that holds the bitmaps we have in the memory
        /// </summary>
        private static readonly Dictionary<string, ImageSource> s_buffer;

        /// <summary>
        /// This is the method which can can compute the hash code
        /// </summary>
        private static readonly MD5 s_md5;
        /// <summary>
        /// This is the shared fallback image returned by GetImageSource.
        /// </summary>
        private static readonly BitmapSource s_defaultImage;
        #endregion

        #region Ctor
        /// <summary>
        /// Initializes the static members of the <see cref="SymbolVisual"/> class.
        /// </summary>
        static SymbolVisual()
        {
            // The cache is keyed by the hash of the image bytes, so every symbol with identical
            // bytes shares one bitmap.
            s_buffer = new Dictionary<string, ImageSource>();
            s_defaultImage = ImageProvider.GetImageSource(Images.SmallImage.Loading);
            // A single hash instance is shared. It is used only inside lock(s_buffer), which keeps
            // calls from different load tasks from overlapping.
            s_md5 = MD5.Create();
            // The image is frozen so it can be handed from the load task to the UI thread.
            s_defaultImage.Freeze();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SymbolVisual"/> class.
        /// </summary>
        /// <param name="symbol">the symbol</param>
        /// <param name="mapObject">the map object</param>
        public SymbolVisual(MapSymbol symbol, IMapObject mapObject)
            : base(mapObject)
        {
            m_symbol = symbol;
            // symbol must not be null. Drawing uses this coordinate; the Coordinate property is
            // set only by GetCoordinate.
            m_coordinate = new Coordinate(m_symbol.LatLng.Latitude, m_symbol.LatLng.Longitude);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the location of the symbol
        /// </summary>
        public Coordinate Coordinate { get; private set; }

        /// <summary>
        /// Gets symbol information
        /// </summary>
        public MapSymbol MapSymbol => m_symbol;
        #endregion

        #region IVisualIdentity members

        /// <summary>
        /// Gets the name associated to the marker
        /// </summary>
        public string Name => m_symbol == null ? string.Empty : m_symbol.Name;

        /// <summary>
        /// Gets the description associated to the marker
        /// </summary>
        public string Description => m_symbol == null ? string.Empty : m_symbol.Description;
        #endregion

        #region IMapVisualObject members

        /// <summary>
        /// Measures the position of object visual
        /// </summary>
        /// <param name="mapEngine">the map engine</param>
        public override void MeasurePosition(IMapEngine mapEngine)
        {
            Rect desiredPosition = Rect.Empty;
            if (mapEngine != null)
            {
                var location = this.Location;
                if (mapEngine.IsPositionVisible(location))
                {
                    var point = mapEngine.CoordinateToPixel(location);
                    if (point != null)
                    {
                        // This is a fixed 16x16 slot at the projected point. An empty rectangle
                        // means the symbol is off-screen or cannot be projected.
                        desiredPosition = new Rect(point.Value, new Size(16, 16));
                    }
                }
            }

            this.DesiredPosition = desiredPosition;
            // The position stays marked invalid until RepositionVisual has applied it.
            this.IsPositionValid = false;
        }

        /// <summary>
        /// Update the symbol visual for the specified <see cref="IMapEngine"/>.
        /// </summary>
        /// <param name="mapEngine">
        /// The <see cref="IMapEngine"/> used to reposition the visual.
        /// </param>
        public override void RepositionVisual(IMapEngine mapEngine)
        {
            var desiredPosition = this.DesiredPosition;

            if (!desiredPosition.IsEmpty)
            {
                this.Visibility = Visibility.Visible;
                this.RenderVisual(new Point(desiredPosition.X, desiredPosition.Y), true);
                this.VisualOpacity = 1;
            }
            else
            {
                // Rendering with false clears the previous drawing before the visual collapses.
                this.RenderVisual(new Point(desiredPosition.X, desiredPosition.Y), false);
                this.Visibility = Visibility.Collapsed;
            }

            this.IsPositionValid = true;
        }

        /// <summary>
        /// Render the visibility
        /// </summary>
        /// <param name="pt">This point</param>
        /// <param name="isVisible">True if the object is visible or not</param>
        public void RenderVisual(Point pt, bool isVisible)
        {
            if (isVisible && m_mapEngine != null && this.Visibility == Visibility.Visible)
            {
                if (m_imageSource == null)
                {
                    // The image may be downloaded synchronously, so loading runs on a thread-pool
                    // task, and the drawing is finished afterwards on the dispatcher.
                    Task.Run(() => m_imageSource = GetImageSource(m_symbol.IconUri)).ContinueWith(AsyncLowPriorityInternalRender);
                }
                else
                {
                    this.InternalRender();
                }
            }
            else
            {
                using (RenderOpen())
                { }
            }
        }

        private void AsyncLowPriorityInternalRender(Task task)
        {
            // The continuation runs on a pool thread, and drawing has to run on the dispatcher
            // thread that owns this visual.
            this.Dispatcher.BeginInvoke(new Action(InternalRender), System.Windows.Threading.DispatcherPriority.Render);
        }

        private void InternalRender()
        {
            // Projection happens at draw time, so the icon follows the current map view.
            var textLocation = m_mapEngine.CoordinateToPixel(m_coordinate);
            if (textLocation.HasValue && m_imageSource != null)
            {
                var width = m_imageSource.Width;
                var height = m_imageSource.Height;

                if (m_symbol.IconUri != null)
                {
                    // At scale 1 the image keeps its natural size. Otherwise each side is capped
                    // at 32 and then scaled: a 64x48 image at scale 0.5 draws 16x16.
                    if (!m_symbol.IconUri.Scale.Equals(1.0))
                    {
                        width = Math.Min(width, 32) * m_symbol.IconUri.Scale;
                        height = Math.Min(height, 32) * m_symbol.IconUri.Scale;
                    }
                }

                using (var dc = RenderOpen())
                {
                    var x = GetXPos(textLocation.Value.X, width);
                    var y = GetYPos(textLocation.Value.Y, height);
                    var rect = new Rect(x, y, width, height);
                    dc.DrawImage(m_imageSource, rect);
                }
            }
        }

        /// <summary>
        /// Retrieves the image source associated to the MapIcon
        /// </summary>
        /// <param name="mapIcon">The map icon</param>
        /// <returns>The image source to be rendered</returns>
        public static ImageSource GetImageSource(MapIcon mapIcon)
        {
            // This fallback is returned when the icon is missing, not initialized, or empty, or
            // when loading throws.
            ImageSource retImageSource = s_defaultImage;

            // protect the code if anything goes wrong here, than use the loading.ico as default
            try
            {
                if (mapIcon != null && mapIcon.IsInitialized())
                {
                    byte[] byteBuffer;
                    if (mapIcon.IsUri)
                    {
                        // The download is synchronous, which is why callers run this off the UI
                        // thread.
                        WebClient webClient = new WebClient();
                        byteBuffer = webClient.DownloadData(mapIcon.IconUri);
                    }
                    else
                    {
                        byteBuffer = mapIcon.IconEmbedded;
                    }

                    if (byteBuffer != null && byteBuffer.Length > 0)
                    {
                        lock (s_buffer)
                        {
                            // The key is the content hash rather than the URI, so embedded and
                            // downloaded copies of the same bytes share one bitmap.
                            var hashedData = Convert.ToBase64String(s_md5.ComputeHash(byteBuffer));
                            if (!s_buffer.TryGetValue(hashedData, out retImageSource))
                            {
                                var bitmap = new BitmapImage();
                                bitmap.BeginInit();
                                bitmap.StreamSource = new MemoryStream(byteBuffer);
                                bitmap.EndInit();
                                // The bitmap is frozen because it is created on a pool thread but
                                // drawn on the UI thread.
                                bitmap.Freeze();

                                retImageSource = bitmap;
                                s_buffer.Add(hashedData, retImageSource);
                            }
                        }
                    }
                }
            }
            catch
            {
                // supress any exception
                retImageSource = s_defaultImage;
            }

            return retImageSource;
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Get the coordinate
        /// </summary>
        /// <returns>The coordinate</returns>
        private Coordinate GetCoordinate()
        {
            this.Coordinate = new Coordinate(m_symbol.LatLng.Latitude, m_symbol.LatLng.Longitude);
            return this.Coordinate;
        }

        /// <summary>
        /// Get X position.
        /// </summary>
        /// <param name="x">X location needs to be centered on the icon.</param>
        /// <param name="width">Width of map icon.</param>
        /// <returns>Map icon starting position.</returns>
        private double GetXPos(double x, double width)
        {
            double result = x;
            if (m_symbol.IconUri != null)
            {
                // The hotspot is scaled with the icon. With Pixels units, hotspot 4 and scale 2,
                // the image starts 8 px left of the anchor.
                var hotX = m_symbol.IconUri.HotSpotX * m_symbol.IconUri.Scale;
                switch (m_symbol.IconUri.HotSpotXUnits)
                {
                    case Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem.HotSpotUnits.Pixels:
                        result = result - hotX;
                        break;
                    case Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem.HotSpotUnits.Fraction:
                        // With a Fraction hotspot of 0.5, scale 1 and width 32, the image starts
                        // 16 px left of the anchor, which centres it.
                        result = result - (m_symbol.IconUri.HotSpotX * width);
                        break;
                    case Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem.HotSpotUnits.RightOrBottom:
                        // The hotspot is measured inward from the right edge. Any other unit
                        // leaves the anchor at the image's left edge.
                        result = (result - width) + hotX;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Get Y position.
        /// </summary>
        /// <param name="y">Y location needs to be centered on the icon.</param>
        /// <param name="height">Height of map icon.</param>
        /// <returns>Map icon starting position</returns>
        private double GetYPos(double y, double height)
        {
            double result = y;
            if (m_symbol.IconUri != null)
            {
                // Pixels and Fraction measure Y up from the image's bottom edge. With hotspot 0
                // and height 32, the image's bottom sits on the anchor.
                var hotY = m_symbol.IconUri.HotSpotY * m_symbol.IconUri.Scale;
                switch (m_symbol.IconUri.HotSpotYUnits)
                {
                    case Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem.HotSpotUnits.Pixels:
                        result = (result - height) + hotY;
                        break;
                    case Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem.HotSpotUnits.Fraction:
                        // With a Fraction hotspot of 0.5, scale 1 and height 32, the image starts
                        // 16 px above the anchor, which centres it vertically.
                        result = (result - height) + (m_symbol.IconUri.HotSpotY * height);
                        break;
                    case Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem.HotSpotUnits.RightOrBottom:
                        // The hotspot is measured down from the top edge. Any other unit leaves
                        // the anchor at the image's top edge.
                        result = result - hotY;
                        break;
                }
            }

            return result;
        }
        #endregion
    }
}
