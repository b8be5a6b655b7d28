using System.Diagnostics;
using System.Xml.Serialization;

namespace UnitDriverBase
{
    [XmlRootAttribute(IsNullable = false, Namespace = "")]
    [XmlTypeAttribute(AnonymousType = true)]
    [DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()] 
    public class EventHttpServerConfiguration
    {
        private uint m_httpServerPortField;        

        /// <remarks/>
        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint HttpServerPort
        {
            get { return m_httpServerPortField; }
            set { m_httpServerPortField = value; }
        }
    }
}
