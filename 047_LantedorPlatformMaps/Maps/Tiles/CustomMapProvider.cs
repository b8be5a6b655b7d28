// Written from its caller (GeographicMapCanvas): the tile provider of a custom tile server, given by an
// address where {x}, {y} and {z} (or {quadkey}) stand for the tile; tiles use the Mercator projection.
using System;
using System.Security.Cryptography;
using System.Text;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.Projections;
using Lantedor.Platform.Maps.Helpers;

namespace Lantedor.Platform.Maps.Tiles
{
    public class CustomMapProvider : GMapProvider
    {
        private readonly Guid m_id;

        public CustomMapProvider(string urlAddress)
            : base(false)
        {
            UrlAddress = urlAddress;
            using (var md5 = MD5.Create())
            {
                m_id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(urlAddress ?? string.Empty)));
            }
        }

        public string UrlAddress { get; }

        public override Guid Id => m_id;

        public override string Name => UrlAddress;

        public override GMapProvider[] Overlays => new GMapProvider[] { this };

        public override PureProjection Projection => MercatorProjection.Instance;

        /// <summary>The address of one tile.</summary>
        public string MakeTileImageUrl(GPoint pos, int zoom)
        {
            return UrlAddress.Replace("{x}", pos.X.ToString()).Replace("{y}", pos.Y.ToString()).Replace("{z}", zoom.ToString())
                .Replace("{quadkey}", MapsHelper.TileXyToQuadKey((int)pos.X, (int)pos.Y, zoom));
        }

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            return GetTileImageUsingHttp(MakeTileImageUrl(pos, zoom));
        }
    }
}
