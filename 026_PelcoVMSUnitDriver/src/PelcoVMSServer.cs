using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml.Serialization;
using DranetiaServicesSarix.DranetiaServiceReferencesSarix;
using PelcoVMSUnitDriver.PortForwarding;
using ZenlaTec;

namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// A camera listed by a Pelco VMS server: its identity and the control URLs of its services.
    /// </summary>
    public class PelcoVMSCamera
    {
        public Guid Guid { get; set; }
        public string Uuid { get; set; }
        public string Name { get; set; }
        /// <summary>Base URI (scheme, host, port) of the device that serves this camera's services.</summary>
        public Uri ControlUri { get; set; }
        public PelcoConnectParams ConnectParams { get; set; }
        public Binding ServiceBinding { get; set; }
        public PortMapServer CameraPortMap { get; set; }
        /// <summary>Control URL (path, or absolute URL) of each service of the camera.</summary>
        public Dictionary<PelcoServiceType, string> ServiceUrls { get; } = new Dictionary<PelcoServiceType, string>();

        public bool HasService(PelcoServiceType serviceType)
        {
            return ServiceUrls.ContainsKey(serviceType);
        }

        public bool HasPTZ()
        {
            return HasService(PelcoServiceType.PositioningControl);
        }

        /// <summary>The address of a service of the camera: its control URL taken relative to <see cref="ControlUri"/>.</summary>
        public Uri GetServiceUri(PelcoServiceType serviceType)
        {
            string controlUrl;
            if (!ServiceUrls.TryGetValue(serviceType, out controlUrl) || string.IsNullOrEmpty(controlUrl))
            {
                return null;
            }
            return ControlUri != null ? new Uri(ControlUri, controlUrl) : new Uri(controlUrl);
        }
    }

    /// <summary>
    /// A Pelco VMS server the driver is logged in to, with its cached list of online cameras.
    /// </summary>
    public class PelcoVMSServer
    {
        /// <summary>How long a camera list is used before the device list is read again.</summary>
        public static readonly TimeSpan CameraListExpiry = TimeSpan.FromSeconds(30);

        private DateTime m_cameraListTime = DateTime.MinValue;

        public PelcoVMSServer(PelcoConnectParams connectParams, PortMapServer forwardedPorts)
        {
            ConnectParams = connectParams;
            ForwardedPorts = forwardedPorts;
            ServiceBinding = new BasicHttpBinding();
        }

        public PelcoConnectParams ConnectParams { get; private set; }
        public PortMapServer ForwardedPorts { get; private set; }
        public Binding ServiceBinding { get; set; }
        public List<PelcoVMSCamera> OnlineCameras { get; private set; } = new List<PelcoVMSCamera>();

        public bool NeedsRefresh()
        {
            return DateTime.UtcNow - m_cameraListTime > CameraListExpiry;
        }

        public void UpdateCameraList(List<PelcoVMSCamera> cameras)
        {
            foreach (var camera in cameras)
            {
                camera.ServiceBinding = ServiceBinding;
            }
            OnlineCameras = cameras;
            CameraListUpdated();
        }

        public void CameraListUpdated()
        {
            m_cameraListTime = DateTime.UtcNow;
        }

        public PelcoVMSCamera GetCamera(Guid guid)
        {
            return OnlineCameras.FirstOrDefault(camera => camera.Guid == guid);
        }
    }

    /// <summary>
    /// The driver configuration (PelcoVMSDriverConfiguration.xml): the WCF binding file of each scheme.
    /// </summary>
    [XmlRoot("PelcoVMSDriverConfiguration")]
    public class PelcoVMSDriverConfiguration
    {
        [XmlArrayItem("Binding")]
        public List<PelcoVMSBinding> BindingList { get; set; } = new List<PelcoVMSBinding>();
    }

    public class PelcoVMSBinding
    {
        /// <summary>http or https.</summary>
        public string Protocol { get; set; }

        /// <summary>File in PelcoVMSBindings/ holding the binding element(s).</summary>
        public string XmlFileName { get; set; }
    }

    public static class PelcoVMSHelpers
    {
        /// <summary>scheme://host:port/ of a URI.</summary>
        public static Uri GetServiceBaseUri(Uri uri)
        {
            return new Uri(uri.GetLeftPart(UriPartial.Authority) + "/");
        }

        /// <summary>
        /// A stable unit GUID for a device UUID: the UUID itself when it is a GUID, else an MD5 of it;
        /// the first byte carries the driver disambiguator.
        /// </summary>
        public static Guid GenerateGuidFromUUID(string uuid, uint driverDisambiguator)
        {
            byte[] bytes;
            Guid parsed;
            if (Guid.TryParse(uuid, out parsed))
            {
                bytes = parsed.ToByteArray();
            }
            else
            {
                using (var md5 = MD5.Create())
                {
                    bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(uuid ?? string.Empty));
                }
            }
            bytes[0] = (byte)driverDisambiguator;
            return new Guid(bytes);
        }

        /// <summary>
        /// Collects, from one page of the device list, the device description URLs (each once, its
        /// port forwarded as the port map says) and the GUIDs of the cameras. False when an item
        /// lacks its UDN or description URL.
        /// </summary>
        public static bool GetDevicesInfo(UpnpDvcInfo[] items, Uri serverUri, PortMapServer forwardedPorts, ref List<Uri> deviceXmlUris, ref List<Guid> cameraGuids)
        {
            bool complete = true;
            foreach (var item in items ?? new UpnpDvcInfo[0])
            {
                if (item == null || string.IsNullOrEmpty(item.UDN) || string.IsNullOrEmpty(item.descUrl))
                {
                    complete = false;
                    continue;
                }
                cameraGuids.Add(GenerateGuidFromUUID(item.UDN.Replace("uuid:", ""), '<'));

                var xmlUri = new UriBuilder(new Uri(serverUri, item.descUrl));
                string externalPort;
                if (forwardedPorts != null && forwardedPorts.GetExternalPort(xmlUri.Port.ToString(), out externalPort))
                {
                    int port;
                    if (int.TryParse(externalPort, out port))
                    {
                        xmlUri.Port = port;
                    }
                }
                if (!deviceXmlUris.Contains(xmlUri.Uri))
                {
                    deviceXmlUris.Add(xmlUri.Uri);
                }
            }
            return complete;
        }

        /// <summary>The cameras of one page of the device list, as discovery reports them.</summary>
        public static List<PelcoVMSCamera> GetDiscoveryCameras(UpnpDvcInfo[] items)
        {
            var cameras = new List<PelcoVMSCamera>();
            foreach (var item in items ?? new UpnpDvcInfo[0])
            {
                if (item == null || string.IsNullOrEmpty(item.UDN))
                {
                    continue;
                }
                var camera = new PelcoVMSCamera();
                camera.Uuid = item.UDN.Replace("uuid:", "");
                camera.Name = item.friendlyName;
                camera.Guid = GenerateGuidFromUUID(camera.Uuid, '<');
                foreach (var serviceId in item.serviceIds ?? new string[0])
                {
                    if (serviceId != null && serviceId.Contains("PositioningControl"))
                    {
                        camera.ServiceUrls[PelcoServiceType.PositioningControl] = serviceId;
                    }
                }
                cameras.Add(camera);
            }
            return cameras;
        }
    }
}
