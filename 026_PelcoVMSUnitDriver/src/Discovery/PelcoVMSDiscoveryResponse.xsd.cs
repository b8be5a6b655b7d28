namespace PelcoVMSUnitDriver.Discovery
{
    using System.Collections.Generic;
    using System.Linq;
    using ZenlaTec;
    using PelcoVMSUnitDriver.Discovery;
    using PelcoVMSUnitDriver.PortForwarding;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:schemas-upnp-org:device-1-0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "urn:schemas-upnp-org:device-1-0", IsNullable = false, ElementName = "root")]
    public class PelcoVMSDiscoveryResponse
    {
        const string CameraDeviceType = "urn:schemas-pelco-com:device:Camera:1";

        const string StreamDiscoveryService = "urn:schemas-pelco-com:service:StreamDiscovery:1";
        const string VideoOutputService = "urn:schemas-pelco-com:service:VideoOutput:1";
        const string PositioningControlService = "urn:schemas-pelco-com:service:PositioningControl:1";
        const string LensControlService = "urn:schemas-pelco-com:service:LensControl:1";
        const string ScriptControlService = "urn:schemas-pelco-com:service:ScriptControl:1";

        private SpecVersionType specVersionField;
        
        private string uRLBaseField;
        
        private DeviceType deviceField;
        
        private System.Xml.XmlAttribute[] anyAttrField;
        
        /// <remarks/>
        public SpecVersionType specVersion
        {
            get
            {
                return this.specVersionField;
            }
            set
            {
                this.specVersionField = value;
            }
        }
        
        /// <remarks/>
        public string URLBase
        {
            get
            {
                return this.uRLBaseField;
            }
            set
            {
                this.uRLBaseField = value;
            }
        }
        
        /// <remarks/>
        public DeviceType device
        {
            get
            {
                return this.deviceField;
            }
            set
            {
                this.deviceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }

        public List<PelcoVMSCamera> GetPelcoVMSCameras(PelcoConnectParams connectParams, System.Uri serviceUri, PortMapServer forwardedPorts)
        {
            var cameras = new List<PelcoVMSCamera>();
            if (this.device != null)
            {
                FillCameraList(this.device, cameras, connectParams, serviceUri, forwardedPorts);
            }

            return cameras;
        }

        private void FillCameraList(DeviceType device, List<PelcoVMSCamera> cameras, PelcoConnectParams connectParams, System.Uri serviceUri, PortMapServer forwardedPorts)
        {
            if (!string.IsNullOrEmpty(device.deviceType) && device.deviceType.Equals(CameraDeviceType, System.StringComparison.InvariantCultureIgnoreCase))
            {
                var camera = this.BuildCamera(device, connectParams, serviceUri, forwardedPorts);
                if (camera != null)
                {
                    cameras.Add(camera);
                }
            }

            if (device.deviceList != null)
            {
                foreach (DeviceType subDevice in device.deviceList)
                {
                    FillCameraList(subDevice, cameras, connectParams, serviceUri, forwardedPorts); 
                }
            }
        }

        private PelcoVMSCamera BuildCamera(DeviceType device, PelcoConnectParams connectParams, System.Uri serviceUri, PortMapServer forwardedPorts)
        {
            PelcoVMSCamera camera = null;

            if (!string.IsNullOrEmpty(device.UDN) && device.serviceList != null)
            {
                try 
                {
                    camera = new PelcoVMSCamera();
                    camera.Uuid = device.UDN.Replace("uuid:", "");
                    camera.Name = device.friendlyName;
                    camera.ConnectParams = connectParams;
                    camera.ControlUri = serviceUri;
                    camera.Guid = PelcoVMSHelpers.GenerateGuidFromUUID(camera.Uuid, 60);
                    camera.CameraPortMap = forwardedPorts;

                    foreach (ServiceListTypeService service in device.serviceList.Where(service => service != null))
                    {
                        PelcoServiceType serviceType;
                        switch (service.serviceType)
                        {
                            case StreamDiscoveryService:
                                serviceType = PelcoServiceType.StreamDiscovery;
                                break;
                            case VideoOutputService:
                                serviceType = PelcoServiceType.VideoOutput;
                                break;
                            case PositioningControlService:
                                serviceType = PelcoServiceType.PositioningControl;
                                break;
                            case LensControlService:
                                serviceType = PelcoServiceType.LensControl;
                                break;
                            case ScriptControlService:
                                serviceType = PelcoServiceType.ScriptControl;
                                break;
                            default:
                                serviceType = PelcoServiceType.Unknown;
                                break;
                        }

                        if (serviceType != PelcoServiceType.Unknown)
                        {
                            camera.ServiceUrls.Add(serviceType,service.controlURL);
                        }
                    }
                }
                catch (System.Exception) 
                {
                }
            }

            return camera;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:schemas-upnp-org:device-1-0")]
    public class SpecVersionType
    {
        
        private int majorField;
        
        private int minorField;
        
        /// <remarks/>
        public int major
        {
            get
            {
                return this.majorField;
            }
            set
            {
                this.majorField = value;
            }
        }
        
        /// <remarks/>
        public int minor
        {
            get
            {
                return this.minorField;
            }
            set
            {
                this.minorField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:schemas-upnp-org:device-1-0")]
    public class DeviceType
    {
        
        private string deviceTypeField;
        
        private string friendlyNameField;
        
        private string manufacturerField;
        
        private string manufacturerURLField;
        
        private string modelNameField;
        
        private string serialNumberField;
        
        private string uDNField;
        
        private ServiceListTypeService[] serviceListField;
        
        private DeviceType[] deviceListField;
        
        /// <remarks/>
        public string deviceType
        {
            get
            {
                return this.deviceTypeField;
            }
            set
            {
                this.deviceTypeField = value;
            }
        }
        
        /// <remarks/>
        public string friendlyName
        {
            get
            {
                return this.friendlyNameField;
            }
            set
            {
                this.friendlyNameField = value;
            }
        }
        
        /// <remarks/>
        public string manufacturer
        {
            get
            {
                return this.manufacturerField;
            }
            set
            {
                this.manufacturerField = value;
            }
        }
        
        /// <remarks/>
        public string manufacturerURL
        {
            get
            {
                return this.manufacturerURLField;
            }
            set
            {
                this.manufacturerURLField = value;
            }
        }
        
        /// <remarks/>
        public string modelName
        {
            get
            {
                return this.modelNameField;
            }
            set
            {
                this.modelNameField = value;
            }
        }
        
        /// <remarks/>
        public string serialNumber
        {
            get
            {
                return this.serialNumberField;
            }
            set
            {
                this.serialNumberField = value;
            }
        }
        
        /// <remarks/>
        public string UDN
        {
            get
            {
                return this.uDNField;
            }
            set
            {
                this.uDNField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("service", IsNullable = false)]
        public ServiceListTypeService[] serviceList
        {
            get
            {
                return this.serviceListField;
            }
            set
            {
                this.serviceListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("device", IsNullable = false)]
        public DeviceType[] deviceList
        {
            get
            {
                return this.deviceListField;
            }
            set
            {
                this.deviceListField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "urn:schemas-upnp-org:device-1-0")]
    public class ServiceListTypeService
    {
        
        private string serviceTypeField;
        
        private string serviceIdField;
        
        private string sCPDURLField;
        
        private string controlURLField;
        
        private string eventSubURLField;
        
        /// <remarks/>
        public string serviceType
        {
            get
            {
                return this.serviceTypeField;
            }
            set
            {
                this.serviceTypeField = value;
            }
        }
        
        /// <remarks/>
        public string serviceId
        {
            get
            {
                return this.serviceIdField;
            }
            set
            {
                this.serviceIdField = value;
            }
        }
        
        /// <remarks/>
        public string SCPDURL
        {
            get
            {
                return this.sCPDURLField;
            }
            set
            {
                this.sCPDURLField = value;
            }
        }
        
        /// <remarks/>
        public string controlURL
        {
            get
            {
                return this.controlURLField;
            }
            set
            {
                this.controlURLField = value;
            }
        }
        
        /// <remarks/>
        public string eventSubURL
        {
            get
            {
                return this.eventSubURLField;
            }
            set
            {
                this.eventSubURLField = value;
            }
        }
    }
}
