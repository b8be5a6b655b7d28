using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace OnvifProfileSUnitDriver
{
    /// <summary>
    /// The driver's settings from OnvifProfileSUnitDriverConfiguration.xml: the process-wide HTTP
    /// connection limit, the idle time (ms) of a service point, and the send timeout (s) of every
    /// ONVIF call. A zero limit or timeout leaves it as it is.
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class OnvifProfileSUnitDriverConfiguration
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort WCFConnectionLimit { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort WCFSendTimeout { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int WCFMaxServicePointIdleTime { get; set; }
    }
}
