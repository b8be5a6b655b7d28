using System;
using System.Xml.Serialization;

namespace LanleZa
{
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [XmlType(AnonymousType=true)]
    [XmlRoot(Namespace="", IsNullable=false)]
    public class ZalsanixDriverConfiguration
    {
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool EnableSDKLogs { get; set; }
        
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SDKLogsPath { get; set; }

        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int SDKLogsLevel { get; set; }

        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool UseSDKPictureEvent { get; set; }
    }
}
