/*
 * Supplies GMap.NET map tiles fetched over HTTPS from servers listed by an
 * ITilesMapServerProvider, under a path made of an optional prefix and the map's GUID. The base
 * class serves tiles from the local cache folder first. When the cache misses or is skipped,
 * GetImage reuses the last server that answered, or else queries every listed server in parallel
 * and keeps the first that returns a tile. A MapServerChanged event clears the remembered server,
 * so the next tile triggers a new search. The constructor compares the map's version with the
 * cached map status to decide whether to bypass the local cache, and picks a Mercator or image
 * projection from the geo-localized flag.
 */
using System;
using System.Net;
using System.Threading;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Storage;
using GMap.NET;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Tiles
{
    public sealed class TilesMapProvider : TilesMapProviderBase
    {
        /// <summary>
        /// A new GUID per instance, so two providers for the same map still report different Ids.
        /// </summary>
        private readonly Guid m_id = Guid.NewGuid();
        private string m_cachedBaseUri;
        /// <summary>
        /// Remote path under each server, e.g. prefix "tiles" and a map GUID give "tiles/" followed
        /// by the 32-hex-digit GUID. An empty prefix gives the GUID alone.
        /// </summary>
        private readonly string m_mapUriPrefix;
        private const string ProviderName = "Maps tiles provider";

        #region Public members
        public override Guid Id
        {
            get { return m_id; }
        }

        public override bool IsGeoLocalized
        {
            get { return m_isGeoLocalized; }

            // Changing the flag also swaps the projection, using m_maxZoom for the image
            // projection, so Projection always matches IsGeoLocalized.
            set
            {
                m_isGeoLocalized = value;
                if (m_isGeoLocalized)
                {
                    m_projection = NonRestrictedMercatorProjection.Instance;
                }
                else
                {
                    m_projection = new ImageProjection(m_maxZoom);
                }
            }
        }

        public override string Name
        {
            get { return ProviderName; }
        }

        /// <summary>
        /// Created on first access; the provider lists itself as its only overlay.
        /// </summary>
        public override GMap.NET.MapProviders.GMapProvider[] Overlays
        {
            get
            {
                if (m_overlays == null)
                {
                    m_overlays = new GMap.NET.MapProviders.GMapProvider[] { this };
                }

                return m_overlays;
            }
        }

        public override PureProjection Projection
        {
            get { return m_projection; }
        }

        public string CurrentBaseUri
        {
            get { return m_cachedBaseUri; }
        }
        #endregion

        #region Instance Members
        private GMap.NET.MapProviders.GMapProvider[] m_overlays;
        private bool m_isGeoLocalized;
        private double m_scaleFactor;
        private readonly int m_maxZoom;
        private PureProjection m_projection;
        private ITilesMapServerProvider m_mapServerProvider;

        /// <summary>
        /// map is checked by Guard, and mapServerProvider is used at once to subscribe, so both
        /// must be non-null. Dispose removes the subscription.
        /// </summary>
        public TilesMapProvider(ITilesMapServerProvider mapServerProvider, string prefix, IBOMap map, bool isGeoLocalized, double scaleFactor, int maxZoom)
        {
            Guard.ArgumentNotNull(map, "map");

            m_mapServerProvider = mapServerProvider;
            m_mapServerProvider.MapServerChanged += OnMapServerChanged;

            m_scaleFactor = scaleFactor;
            m_isGeoLocalized = isGeoLocalized;
            m_maxZoom = maxZoom;

            // Adds the separator only when the prefix is non-empty and lacks one, e.g. "tiles"
            // becomes "tiles/", while "tiles/" and "" stay unchanged.
            if (!string.IsNullOrEmpty(prefix) && !prefix.EndsWith("/"))
            {
                prefix = prefix + "/";
            }

            m_mapUriPrefix = string.Format("{0}{1}", prefix, map.EntityGuid.ToString("N"));
            m_cachedBaseUri = null;
            // Per-map cache folder that the base class reads tiles from before calling GetImage.
            CacheFolder = System.IO.Path.Combine(MapsHelper.CacheFolder, map.EntityGuid.ToString("N"));

            var mapCacheStorage = new FolderTilesStorage(MapsHelper.CacheFolder);
            var mapStatus = MapsHelper.GetMapStatus(mapCacheStorage, map.EntityGuid);

            // A missing status means the map is new to the cache, so a status with the map's
            // version and level 0 is saved and the cache is used. A version mismatch sets
            // m_skipCache so every tile is fetched remotely. Equal versions leave m_skipCache at
            // its default of false.
            if (mapStatus == null)
            {
                //Map not created in cache
                mapStatus = new MapStatusXml();
                mapStatus.Version = map.Version;
                mapStatus.LevelCompleted = 0;
                MapsHelper.SaveMapStatus(mapCacheStorage, map.EntityGuid, mapStatus);
                m_skipCache = false;
            }
            else if (map.Version != mapStatus.Version) //Cached map need update
            {
                m_skipCache = true;
            }

            if (m_isGeoLocalized)
            {
                m_projection = NonRestrictedMercatorProjection.Instance;
            }
            else
            {
                m_projection = new ImageProjection(maxZoom);
            }
        }

        public override double GetScale()
        {
            return m_scaleFactor;
        }

        internal void SetScale(double scaleFactor)
        {
            m_scaleFactor = scaleFactor;
        }

        /// <summary>
        /// Returns null when there is no server provider (for example after Dispose) or it lists no
        /// servers.
        /// </summary>
        protected override GMap.NET.PureImage GetImage(GMap.NET.GPoint pos, int zoom)
        {
            PureImage image = null;

            if (m_mapServerProvider == null)
            {
                return null;
            }

            if (m_mapServerProvider.BaseUris == null || m_mapServerProvider.BaseUris.Count == 0)
            {
                return null;
            }

            // If we already have a cached Uri and it failed. Discard it and go all the way back to looking for another uri.
            if (m_cachedBaseUri != null)
            {
                try
                {
                    var newTileImageUrl = MakeTileImageUrl(m_cachedBaseUri, pos, zoom, true);
                    image = GetTileImageUsingHttp(newTileImageUrl);
                    return image;
                }
                catch (WebException webException)
                {
                    // Any failure forgets the remembered server so the search below runs. A 404
                    // instead ends the call with a localized exception, without trying other
                    // servers.
                    m_cachedBaseUri = null;
                    var httpWebResponse = webException.Response as HttpWebResponse;
                    if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new System.Exception(TLanguage.GetString(12467));
                    }
                }
                catch (Exception)
                {
                    m_cachedBaseUri = null;
                }
            }

            // The lock on the shared server provider lets only one thread search at a time;
            // threads that wait behind it recheck the result on entry.
            lock (m_mapServerProvider)
            {
                // Then verify that a thread did not already find one.
                if (m_cachedBaseUri != null)
                {
                    // Another thread found a server while this one waited, so the recursive call
                    // takes the fast path with that server.
                    return GetImage(pos, zoom);
                }

                // Otherwise, let's find one!
                ManualResetEvent[] resetEvents = new ManualResetEvent[m_mapServerProvider.BaseUris.Count];

                int index = 0;
                foreach (var serverUri in m_mapServerProvider.BaseUris)
                {
                    // Each attempt fetches the tile from one server; on success it stores the
                    // image and remembers the server before signalling. Failures are swallowed, so
                    // a failing server never signals and only the timeout ends the wait for it.
                    var findIt = new Action<string, ManualResetEvent>(delegate(string server, ManualResetEvent resetEvent)
                    {
                        try
                        {
                            var newTileImageUrl = MakeTileImageUrl(server, pos, zoom, true);
                            image = GetTileImageUsingHttp(newTileImageUrl);
                            m_cachedBaseUri = server;
                            resetEvent.Set();
                        }
                        catch (Exception)
                        {
                        }
                    });

                    var url = string.Format("https://{0}/{1}", serverUri, m_mapUriPrefix);

                    resetEvents[index] = new ManualResetEvent(false);
                    // Starts each attempt on a pool thread; the callback calls EndInvoke to
                    // complete the asynchronous call.
                    findIt.BeginInvoke(url, resetEvents[index], ar => findIt.EndInvoke(ar), null);
                    ++index;
                }

                // Wait for either one of them to finish or the server time out.
                if (ManualResetEvent.WaitAny(resetEvents, 30000) == WaitHandle.WaitTimeout)
                {
                    // No server answered within 30 seconds. The tile is null, and unless a late
                    // answer sets the remembered server, the next call searches again.
                    return null;
                }

                return image;
            }
        }

        /// <summary>
        /// Unsubscribes from server changes and drops the provider, after which GetImage returns
        /// null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_mapServerProvider != null)
            {
                m_mapServerProvider.MapServerChanged -= OnMapServerChanged;
                m_mapServerProvider = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Forces the next GetImage to search all servers again instead of reusing the old one.
        /// </summary>
        private void OnMapServerChanged(object sender, EventArgs args)
        {
            m_cachedBaseUri = null;
        }
    }
}
