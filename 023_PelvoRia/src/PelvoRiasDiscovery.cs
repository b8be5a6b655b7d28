using Cameras.Common.Parameters;

using Microsoft.Ccr.Core;

using System;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;

using UnitDriverBase;
using UnitDriverCommon;

using UnitDriversInterfaces;

using PelvoRia.Discovery;

namespace PelvoRia
{
   /// <summary>
   /// PelvoRiaDiscoveryComAdapter class.
   /// Creates an instance of the PelvoRiaDiscovery implementation, passing a reference to itself, so that the driver's
   /// connection interface pointer can ultimately point at this adapter.
   /// This class is a direct peg for the native driver, and all the ComVisible implementation is available for customer configuration
   /// exposure to the camera host, which is the typically number one consumer of this API.
   /// </summary>
   [ComVisible(true)]
   [Guid("9c4df64a-0cb8-4717-a64e-6998daf0551d")]
   [ComSourceInterfaces(typeof(IUnitDriverDiscoveryEvents))]
   [ClassInterface(ClassInterfaceType.None)]
   [ComDefaultInterface(typeof(IUnitDriverDiscovery))]
   [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
   public class PelvoRiaDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
   {
      public PelvoRiaDiscoveryComAdapter()
         : base(new PelvoRiaDiscovery())
      {
         // The discovery object is given this adapter so it raises discovery events through COM.
         m_discovery.Init(this, m_dispatcherQueue);
      }
   }

   [ComVisible(true)]
   [Guid("d6388457-1013-4f9a-b7c3-8e5929c52630")]
   [ClassInterface(ClassInterfaceType.None)]
   [ComDefaultInterface(typeof(IUnitDriverInfo))]
   [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
   public class PelvoRiaInfo : AbstractUnitDriverInfo
   {
      public PelvoRiaInfo()
      {
         // This GUID identifies the driver to the host and must stay stable.
         m_driverIdGuid = new Guid("{2543D24A-8A83-44A3-927D-98DAA7E44919}");
            // do not EVER change this value. It represents this driver's ID. Not absolutely sure this is still necessary
      }

      public override void GetDriverInfo(out string driverName, out string version, out string path)
      {
         base.InternalGetDriverInfo(out driverName, out version, out path);
      }

      public override void GetDriverGuid(out string driverGuid)
      {
         // "B" formats the GUID with braces, for example "{80ed705d-...}".
         driverGuid = typeof(PelvoRiaComAdapter).GUID.ToString("B");
      }

      public override void GetDriverDiscoveryGuid(out string driverGuid)
      {
         driverGuid = typeof(PelvoRiaDiscoveryComAdapter).GUID.ToString("B");
      }
   }
}

namespace PelvoRia.Discovery
{
   /// <summary>
   /// The test data contract JSON is as follows:
   /// 
   /// {
   ///    "cams":
   ///    [
   ///       {
   ///          "audio":1,
   ///          "cam_name":"PTZ Camera 15DC59",
   ///          "group_name":"Default",
   ///          "ipaddress":"10.3.5.31",
   ///          "port":80,
   ///          "protocol":"http",
   ///          "recording":1
   ///       }
   ///    ]
   /// }
   /// </summary>

   #region CameraList

   [System.Runtime.Serialization.DataContract]
   public class PelvivoCameraList
   {
      /// <summary>
      /// A missing "cams" key leaves Cameras null, and FirstOrDefault on it then throws.
      /// </summary>
      [System.Runtime.Serialization.DataMember(Name = "cams")]
      public PelvivoCamera[] Cameras { get; set; }
   }

   [System.Runtime.Serialization.DataContract]
   public class PelvivoCamera
   {
      [System.Runtime.Serialization.DataMember(Name = "cam_name")]
      public string Name { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "group_name")]
      public string Group { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "ipaddress")]
      public string Url { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "port")]
      public int Port { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "audio")]
      public int Audio { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "recording")]
      public int Recording { get; set; }

      private string m_macAddress;
      [System.Runtime.Serialization.DataMember(Name = "cam_mac")]
      public string MacAddress
      {
         get { return m_macAddress; }
         set
         {
            m_macAddress = value;
            // Setting the MAC also derives the GUID with disambiguator 90, so the two always stay
            // in step when deserialized.
            Guid = UnitDriverBase.CommonGuidHelpers.GenerateGuidFromMacAddr(90, value);
         }
      }
      /// <summary>
      /// Not a data member; it is filled only through MacAddress.
      /// </summary>
      public Guid Guid { get; set; }
   }

   #endregion


   #region CameraStateList

   [System.Runtime.Serialization.DataContract]
   public class PelvivoCameraStateList
   {
      /// <summary>
      /// A missing "cams" key leaves CameraStates null.
      /// </summary>
      [System.Runtime.Serialization.DataMember(Name = "cams")]
      public PelvivoCameraState[] CameraStates { get; set; }
   }

   [System.Runtime.Serialization.DataContract]
   public class PelvivoCameraState
   {
      /// <summary>
      /// A missing "online" key deserializes as false, which is treated as offline.
      /// </summary>
      [System.Runtime.Serialization.DataMember(Name = "online")]
      public bool Online { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "group_name")]
      public string Group { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "cam_name")]
      public string Name { get; set; }

      private string m_macAddress;
      [System.Runtime.Serialization.DataMember(Name = "cam_mac")]
      public string MacAddress
      {
         get { return m_macAddress; }
         set
         {
            m_macAddress = value;
            // Uses the same 90 disambiguator as PelvivoCamera, so the camera and its state map to
            // the same GUID.
            Guid = UnitDriverBase.CommonGuidHelpers.GenerateGuidFromMacAddr(90, value);
         }
      }
      public Guid Guid { get; set; }

      [System.Runtime.Serialization.DataMember(Name = "clips_available")]
      public int ClipsAvailable { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "uptime")]
      public int UptimeSeconds { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "battery")]
      public int BatteryPercentage { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "power")]
      public string PowerSource { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "video_url")]
      public string VideoUrl { get; set; }      // For mixed mode, this only returns Low-res H246 stream
      [System.Runtime.Serialization.DataMember(Name = "audio_url")]
      public string AudioUrl { get; set; }      // Generally not going to be used (?)
      [System.Runtime.Serialization.DataMember(Name = "thumb_url")]
      public string ThumbUrl { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "html_url")]
      public string HtmlUrl { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "sess_url")]
      public string SessUrl { get; set; }
      /// <summary>
      /// Read only when RtspCapable is true; only its port and path are used.
      /// </summary>
      [System.Runtime.Serialization.DataMember(Name = "rtsp_url")]
      public string RtspUrl { get; set; }         // For mixed mode, this only returns Low-res H246 stream
      [System.Runtime.Serialization.DataMember(Name = "rtmp_url")]
      public string RtmpUrl { get; set; }       // Generally not going to be used (?)
      [System.Runtime.Serialization.DataMember(Name = "rtsp_capable")]
      public bool RtspCapable { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "wifi_ssid")]
      public string WifiSsid { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "wifi_rssi")]
      public int WifiRssi { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "wifi_snr")]
      public int WifiSnr { get; set; }
      /// <summary>
      /// Used as the host for RTSP URIs, and resolved through GetCameraIP when it is a name.
      /// </summary>
      [System.Runtime.Serialization.DataMember(Name = "ipaddr")]
      public string IpAddress { get; set; }       // Similar to "ipaddress" in PelvivoCameraList
      [System.Runtime.Serialization.DataMember(Name = "sw_version")]
      public string SW_Version { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "fw_version")]
      public string FW_Version { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "dropouts")]
      public int Dropouts { get; set; }
      [System.Runtime.Serialization.DataMember(Name = "clip_space")]
      public int ClipSpaceLesftSeconds { get; set; }
   }

   #endregion


}
