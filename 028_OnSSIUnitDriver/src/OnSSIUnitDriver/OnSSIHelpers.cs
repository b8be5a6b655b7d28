using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using OnSSIUnitDriver.OnSSIServiceReference;
using UnitDriverCommon;

namespace OnSSIUnitDriver
{
    /// <summary>
    /// Turns channel data into camera objects with identifiers that stay the same across refreshes.
    /// </summary>
    class OnSSIHelpers
    {
        public static Guid GenerateGuidFromID( string cameraId, uint guidDisambiguator )
        {
            // Take the raw bytes of the characters of the camera id
            byte[] idBytes = new byte[cameraId.Length * 2];
            // Copies the UTF-16 code units as laid out in memory, which is little-endian on
            // Windows. The same id therefore always gives the same bytes.
            Buffer.BlockCopy( cameraId.ToCharArray(), 0, idBytes, 0, idBytes.Length );

            // Then build the last part of the GUID from the id and the disambiguator
            //   First get an MD5 hash code for the bytes
            MD5 md5 = MD5.Create();
            // MD5 serves here only as a stable mapping from id to bytes. The same id and
            // disambiguator always produce the same GUID.
            byte[] hashCode = md5.ComputeHash( idBytes );

            //   Then copy the interesting 6 bytes to the end
            byte[] guidEnd = new byte[8];
            // Hash bytes 10 to 15 become guidEnd bytes 2 to 7. The first eight bytes of the GUID
            // are always zero.
            Array.Copy( hashCode, 10, guidEnd, 2, 6 );

            //   Then the disambiguator bytes
            byte[] disambiguator = BitConverter.GetBytes( (ushort)guidDisambiguator );
            // The disambiguator is cut to 16 bits and stored high byte first. For example, 17
            // gives guidEnd[0] = 0x00 and guidEnd[1] = 0x11.
            guidEnd[ 0 ] = disambiguator[ 1 ];
            guidEnd[ 1 ] = disambiguator[ 0 ];

            // Then return the guid
            return new Guid( 0, 0, 0, guidEnd );
        }

        /// <summary>
        /// Channels whose camera could not be built are skipped. Of channels that give the same
        /// GUID, the first one wins.
        /// </summary>
        public static List<OnSSICamera> GetOnSSICameras( List<ChannelData> channels, ConnectParams connectParams )
        {
            List<OnSSICamera> cameraList = new List<OnSSICamera>();
            foreach (ChannelData channel in channels)
            {
                OnSSICamera c = BuildCamera(channel, connectParams);
                // Two channels whose first camera has the same id collapse into one entry.
                if ((c != null) && (!cameraList.Any(cam => cam.Guid == c.Guid)))
                    cameraList.Add(c);
            }
            return cameraList;
        }

        private static OnSSICamera BuildCamera(ChannelData channel, ConnectParams connectParams)
        {
            OnSSICamera newCamera = null;
            try
            {
                // Only the first camera the Cameras dictionary enumerates is used. A null View or
                // Cameras throws, and the channel then yields no camera.
                CameraData cameraData = channel.View.Cameras.Values.FirstOrDefault();
                if (cameraData != null)
                {
                    newCamera = new OnSSICamera
                    {
                        Id = cameraData.Id,
                        Name = cameraData.Name,
                        ConnectParams = connectParams,
                        Guid = GenerateGuidFromID(cameraData.Id, 17),
                        ChannelName = channel.Name
                    };
                }
            }
            catch (Exception)
            {
            }
            return newCamera;
        }

    }
}
