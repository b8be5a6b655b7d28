// Written from its callers: the map library's helpers (tile cache folder and status, quadkeys).
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Platform.Maps.Helpers
{
    public static partial class MapsHelper
    {
        private static readonly XmlSerializer s_statusSerializer = new XmlSerializer(typeof(MapStatusXml));

        /// <summary>The root of the local tile cache, one folder per map.</summary>
        public static string CacheFolder
        {
            get { return Path.Combine(Define.Product.MachineApplicationData, "MapsCache"); }
        }

        /// <summary>
        /// The quadkey of a tile: one digit per level from 1 to zoom, the tile's x bit plus twice its
        /// y bit at that level, most significant first. Zoom 0 gives an empty key.
        /// </summary>
        public static string TileXyToQuadKey(int tileX, int tileY, int zoom)
        {
            var quadKey = new StringBuilder();
            for (int i = zoom; i > 0; i--)
            {
                char digit = '0';
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0)
                {
                    digit++;
                }

                if ((tileY & mask) != 0)
                {
                    digit++;
                    digit++;
                }

                quadKey.Append(digit);
            }

            return quadKey.ToString();
        }

        /// <summary>The status record of a map's tiles, or null when there is none or it is unreadable.</summary>
        public static MapStatusXml GetMapStatus(ITilesStorage storage, Guid mapId)
        {
            try
            {
                using (Stream stream = storage.GetStream(GetStatusKey(mapId), FileAccess.Read))
                {
                    return stream == null ? null : (MapStatusXml)s_statusSerializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool SaveMapStatus(ITilesStorage storage, Guid mapId, MapStatusXml status)
        {
            try
            {
                using (Stream stream = storage.GetStream(GetStatusKey(mapId), FileAccess.Write))
                {
                    s_statusSerializer.Serialize(stream, status);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string GetStatusKey(Guid mapId)
        {
            return Path.Combine(mapId.ToString("N"), MapCruncher.StatusFileName);
        }
    }
}
