/*
 * Serves map tiles first from PNG files in a local cache folder and otherwise from the subclass's
 * GetImage, joining GMap.NET's provider base with the mapping interface and disposal. Tile names
 * are the tile's quadkey plus ".png", joined to a base as either a URI or a file path by
 * MakeTileImageUrl. A derived class may set CacheFolder and m_skipCache in its constructor to
 * choose which folder is read and whether the cache is bypassed.
 */
using System;
using System.IO;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Properties;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Lantedor.Mapping.Interface;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Platform.Maps.Tiles
{
    public abstract class TilesMapProviderBase : GMapProvider, IMapProvider, IDisposable
    {
        /// <summary>
        /// When true, GetTileImage ignores cached files and always calls GetImage.
        /// </summary>
        protected bool m_skipCache;
        private string m_baseUri = MapsHelper.CacheFolder;

        public abstract bool IsGeoLocalized { get; set; }

        public string CacheFolder
        {
            get { return m_baseUri; }
            // Rejects null or empty folders with ArgumentNullException, so the folder used by
            // GetTileImage is never empty.
            protected set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException();

                m_baseUri = value;
            }
        }
        
        protected TilesMapProviderBase() : base(false)
        {
            // Replaces the field initializer's folder with a "MapsCache" folder under the machine
            // application data.
            m_baseUri = Path.Combine(Define.Product.MachineApplicationData, "MapsCache");
            CacheFolder = m_baseUri;
        }

        public abstract double GetScale();
        protected abstract PureImage GetImage(GPoint pos, int zoom);

        /// <summary>
        /// Sealed so every provider keeps the cache-first order. A cached file that cannot be read
        /// or decoded falls through to GetImage.
        /// </summary>
        public sealed override PureImage GetTileImage(GPoint pos, int zoom)
        {
            string sceneKey = MakeTileImageUrl(m_baseUri, pos, zoom, false);

            // If we don't skip cache
            if (!m_skipCache)
            {
                if (File.Exists(sceneKey))
                {
                    try
                    {
                        byte[] tileRasterData = File.ReadAllBytes(sceneKey);
                        return GMapImageProxy.Instance.FromArray(tileRasterData);
                    }
                    catch
                    {
                        // Do not trigger error but download again
                        // Unsupported format or file not downloaded completely
                    }
                }
            }

            // otherwise retrieve the image remotely
            return GetImage(pos, zoom);
        }

        protected string MakeTileImageUrl(string baseUri, GPoint pos, int zoom, bool isUri)
        {
            // Example: tile X 3, Y 5 at zoom 4 gives that tile's quadkey followed by ".png"; the
            // coordinates are truncated to int.
            string format = (MapsHelper.TileXyToQuadKey((int)pos.X, (int)pos.Y, zoom)) + ".png";
            if (isUri)
            {
                // Adds a slash only when the base lacks one, so "a/b" and "a/b/" both give "a/b/"
                // followed by the tile name.
                return baseUri + (baseUri.EndsWith("/") ? string.Empty : "/") + format;
            }
            else
            {
                return Path.Combine(baseUri, format);
            }
        }

        #region IDisposable implementation
        protected virtual void Dispose(bool disposing) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false; Dispose() suppresses it after calling Dispose(true).
        /// </summary>
        ~TilesMapProviderBase()
        {
            Dispose(false);
        }
        #endregion   
    }
}
