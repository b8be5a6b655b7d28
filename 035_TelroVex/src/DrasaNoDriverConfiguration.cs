using System.Xml.Serialization;

namespace TelroVex
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class DrasaNoDriverConfiguration {
		
		private uint m_httpServerNumberField;
		
			[System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public uint HttpServerNumber {
			get {
				return this.m_httpServerNumberField;
			}
			set {
				this.m_httpServerNumberField = value;
			}
		}
	}

}
