using System.Linq;
using PelcoVMSUnitDriver.PortForwarding;
using System.Xml.Serialization;
namespace PelcoVMSUnitDriver.PortForwarding {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class PortForward {
        
        private string externalField;
        
        private string internalField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string External {
            get {
                return this.externalField;
            }
            set {
                this.externalField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Internal {
            get {
                return this.internalField;
            }
            set {
                this.internalField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class PortMap {
        
        private PortMapServer[] serverField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Server", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PortMapServer[] Server {
            get {
                return this.serverField;
            }
            set {
                this.serverField = value;
            }
        }

        public bool GetServer(System.Uri wantedServerUri, out PortMapServer portMapServer)
        {
            if (this.Server != null)
            {
                foreach (PortMapServer server in this.Server)
                {
                    if (server.ControlPort != null && server.ControlPort.PortForward != null)
                    {
                        System.Uri serverUri = new System.Uri(string.Format("{0}:{1}", server.Address, server.ControlPort.PortForward.External));
                        if (wantedServerUri == serverUri)
                        {
                            portMapServer = server;
                            return true;
                        }
                    }
                }
            }

            portMapServer = new PortMapServer(true);
            return false;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PortMapServer {
        
        private string addressField;
        
        private PortMapServerControlPort controlPortField;
        
        private PortMapServerRTSPPort rTSPPortField;
        
        private PortForward[] commandPortListField;
        
        private string nameField;

        private bool m_useInternalPorts = false;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PortMapServerControlPort ControlPort {
            get {
                return this.controlPortField;
            }
            set {
                this.controlPortField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PortMapServerRTSPPort RTSPPort {
            get {
                return this.rTSPPortField;
            }
            set {
                this.rTSPPortField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("PortForward", IsNullable=false)]
        public PortForward[] CommandPortList {
            get {
                return this.commandPortListField;
            }
            set {
                this.commandPortListField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public PortMapServer(bool useInternalPorts)
        {
            this.m_useInternalPorts = useInternalPorts;
        }

        public PortMapServer()
        {
        }
        
        public bool GetExternalPort(string internalPort, out string externalPort) 
        {
            if (m_useInternalPorts)
            {
                externalPort = internalPort;
                return true;
            }

            if (ControlPort != null && ControlPort.PortForward != null && ControlPort.PortForward.Internal == internalPort)
            {
                externalPort = ControlPort.PortForward.External;
                return true;
            }

            if (RTSPPort != null && RTSPPort.PortForward != null && RTSPPort.PortForward.Internal == internalPort)
            {
                externalPort = RTSPPort.PortForward.External;
                return true;
            }

            if (CommandPortList != null && CommandPortList.Any(portPair => portPair.Internal == internalPort))
            {
                externalPort = CommandPortList.Where(portPair => portPair.Internal == internalPort).Select(portPair => portPair.External).FirstOrDefault();
                return true;
            }
            
            externalPort = internalPort;
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PortMapServerControlPort {
        
        private PortForward portForwardField;
        
        /// <remarks/>
        public PortForward PortForward {
            get {
                return this.portForwardField;
            }
            set {
                this.portForwardField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PortMapServerRTSPPort {
        
        private PortForward portForwardField;
        
        /// <remarks/>
        public PortForward PortForward {
            get {
                return this.portForwardField;
            }
            set {
                this.portForwardField = value;
            }
        }
    }
}
