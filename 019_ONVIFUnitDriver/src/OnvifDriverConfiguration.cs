using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using UnitDriverBase;
using ONVIFUnitDriver.Events;

namespace ONVIFUnitDriver
{
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class OnvifDriverConfiguration
    {
        private ushort m_httpServerPortField = 0;
        private ManufacturerListType m_eventDefinitions;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort EventServerPort
        {
            get
            {
                return m_httpServerPortField;
            }
            set
            {
                m_httpServerPortField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ManufacturerListType EventDefinitions
        {
            get
            {
                return m_eventDefinitions;
            }
            set
            {
                m_eventDefinitions = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort WCFConnectionLimit { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort WCFSendTimeout { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int WCFMaxServicePointIdleTime { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int CleanUpExpiredUnitsPeriodInMinutes { get; set; }
    }
}
