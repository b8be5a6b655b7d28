using System.Collections.Generic;
using System.ComponentModel;
using System.Net;

namespace UnitDriverCommon
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public class ConnectParams
    {
        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IPv4
        {
            get => iPv4Field;
            set => iPv4Field = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IPv6
        {
            get => iPv6Field;
            set => iPv6Field = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint ControlPort
        {
            get => this.controlPortField;
            set => this.controlPortField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint SecureControlPort
        {
            get => this.secureControlPortField;
            set => this.secureControlPortField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UserName
        {
            get => userNameField;
            set => userNameField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Password
        {
            get => passwordField;
            set => passwordField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Manufacturer
        {
            get => this.manufacturerField;
            set => this.manufacturerField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ModelName
        {
            get => this.modelNameField;
            set => this.modelNameField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ArchiverIPv4
        {
            get => archiverIPv4Field;
            set => archiverIPv4Field = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ServiceUri
        {
            get => serviceUriField;
            set => serviceUriField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool UseSSL
        {
            get => this.useSSL;
            set => this.useSSL = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GuidScheme
        {
            get => this.guidScheme;
            set => this.guidScheme = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UnitName
        {
            get => this.unitNameField;
            set => this.unitNameField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Path
        {
            get => this.pathField;
            set => this.pathField = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<string> StreamUris
        {
            get => streamUriList;
            set => streamUriList = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint License
        {
            get => this.licenseField;
            set => this.licenseField = value;
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool RefuseUnsecureAuth
        {
            get => this.refuseUnsecureAuthField;
            set => this.refuseUnsecureAuthField = value;
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint AuthScheme
        {
            get => this.authScheme;
            set => this.authScheme = value;
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FirstAddFeatureSet
        {
            get => this.firstAddFeatureSet;
            set => this.firstAddFeatureSet = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool RestartArchiverOnConnectionError
        {
            get => this.restartArchiverOnConnectionError;
            set => this.restartArchiverOnConnectionError = value;
        }

        ///<remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Codec
        {
            get => this.codec;
            set => this.codec = value;
        }

        // IP address used for control and deserialization
        private string iPv4Field;

        // IPv6 address used for control and deserialization
        private string iPv6Field;

        // Port used for control unencrypted connections
        private uint controlPortField;

        // Port used for secure control using SSL
        private uint secureControlPortField;

        // Username used for control
        private string userNameField;

        // Password used for control
        private string passwordField;

        // Manufacturer of external unit
        private string manufacturerField;

        // Model of external unit
        private string modelNameField;

        // Requested IP address used for the connection by the archiver.
        private string archiverIPv4Field;

        // Requested service URI.
        private string serviceUriField;

        //Flag that specifies whether the connection shall use SSL
        private bool useSSL;

        //Field for GuidScheme XML element
        private string guidScheme;

        // Unit name as defined in the server.
        private string unitNameField;

        //Field for Path XML element
        private string pathField;

        //Field for StreamUris XML element
        private List<string> streamUriList;

        //Field for License XML element
        private uint licenseField;

        //Field for Refuse Unsecure Auth XML element
        private bool refuseUnsecureAuthField;

        //Field for Auth Scheme XML element
        private uint authScheme;

        //Field for FirstAddFeatureSet XML element
        private string firstAddFeatureSet;

        //Field for RestartArchiverOnConnectionError XML element
        private bool restartArchiverOnConnectionError;

        // Field for Codec XML element
        private string codec;

        public System.Net.IPAddress IPv4Obj
        {
            get { return System.Net.IPAddress.Parse(this.IPv4); }
        }

        /// <summary>
        /// Returns the appropriate IP (4 or 6)
        /// </summary>
        public string IP
        {
            get { return IsIPv4 ? this.IPv4 : this.IPv6; }
        }

        /// <summary>
        /// Returns true if we are using an IPv4
        /// </summary>
        public bool IsIPv4
        {
            get { return string.IsNullOrEmpty(this.IPv6); }
        }

        /// <summary>
        /// Copies all values from this connect Params into the given ConnectParams instance.
        /// </summary>
        /// <param name="connectParams">The instance that receives all the values of this instance.</param>
        public void CopyInto(ConnectParams connectParams)
        {
            connectParams.GuidScheme = this.GuidScheme;
            connectParams.UseSSL = this.UseSSL;
            connectParams.ServiceUri = this.ServiceUri;
            connectParams.ArchiverIPv4 = this.ArchiverIPv4;
            connectParams.ControlPort = this.ControlPort;
            connectParams.SecureControlPort = this.SecureControlPort;
            connectParams.IPv4 = this.IPv4;
            connectParams.IPv6 = this.IPv6;
            connectParams.Manufacturer = this.Manufacturer;
            connectParams.ModelName = this.ModelName;
            connectParams.Password = this.Password;
            connectParams.UserName = this.UserName;
            connectParams.UnitName = this.UnitName;
            connectParams.Path = this.Path;
            connectParams.StreamUris = this.StreamUris;
            connectParams.License = this.License;
            connectParams.RefuseUnsecureAuth = this.RefuseUnsecureAuth;
            connectParams.AuthScheme = this.AuthScheme;
            connectParams.FirstAddFeatureSet = this.FirstAddFeatureSet;
            connectParams.RestartArchiverOnConnectionError = this.RestartArchiverOnConnectionError;
            connectParams.Codec = this.Codec;
        }
    }
}
