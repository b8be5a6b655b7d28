// Stand-in for the data types of the svcutil proxies of the Pelco/Sarix services (XmlSerializer
// style): only the types and members that 026/027 use.
namespace PelcoServicesSarix.PelcoServiceReferencesSarix
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:UserAndRole:1")]
    public partial class User
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:UserAndRole:1")]
    public enum PASSWORDTYPES
    {
        PASSWORD_TEXT,
        SHA1,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:UserAndRole:1")]
    public partial class Pswd
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string data;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PASSWORDTYPES type;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:StreamDiscovery:1")]
    public partial class ConnectionURL
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string address;
    }
}

namespace DranetiaServicesSarix.DranetiaServiceReferencesSarix
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class UpnpDvcQuery
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int queryFlags;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool queryFlagsSpecified;
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UpnpStates[] upnpStates;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DvcTypeQueryStrs dvcTypeQueryStrs;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class UpnpStates
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int upnpState;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool upnpStateSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class DvcTypeQueryStrs
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DvcTypeItem item;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class DvcTypeItem
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string str;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class PageReq
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string queryId;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string next;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class PageResp
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string queryId;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string next;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class Page
    {
        [System.Xml.Serialization.XmlElementAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UpnpDvcInfo[] item;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PageResp pageResp;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:DeviceRegistry:1")]
    public partial class UpnpDvcInfo
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UDN;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string friendlyName;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string descUrl;
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("serviceId", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] serviceIds;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:PositioningControl:1")]
    public partial class Xyz
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float x;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool xSpecified;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float y;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ySpecified;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float z;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool zSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:PositioningControl:1")]
    public partial class Xyzlimits
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float xMin;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool xMinSpecified;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float xMax;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool xMaxSpecified;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float yMin;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool yMinSpecified;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float yMax;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool yMaxSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:PositioningControl:1")]
    public partial class Velocity
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Xyz rotation;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:PositioningControl:1")]
    public partial class Position
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Xyz rotation;
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-pelco-com:service:PositioningControl:1")]
    public partial class VelocityLimits
    {
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Xyzlimits rotation;
    }
}
