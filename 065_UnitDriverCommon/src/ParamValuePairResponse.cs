using System;
using System.ComponentModel;
using System.Xml.Serialization;


namespace UnitDriverCommon
{
    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ParamValuePairResponse
    {
        private String pathField;
        private string paramValueField;
        private ValueStatus valueStatusField;

        public ParamValuePairResponse(String path, string paramValue)
        {
            PathField = path;
            ParamValueField = paramValue;
            valueStatusField = ValueStatus.OK;
        }

        public ParamValuePairResponse(String path, String paramValue, ValueStatus status)
        {
            PathField = path;
            ParamValueField = paramValue;
            ValueStatusField = status;
        }



        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public String PathField
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ParamValueField
        {
            get
            {
                return this.paramValueField;
            }
            set
            {
                this.paramValueField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [DefaultValueAttribute(ValueStatus.OK)]
        public ValueStatus ValueStatusField
        {
            get
            {
                return this.valueStatusField;
            }
            set
            {
                this.valueStatusField = value;
            }
        }
    }

}
