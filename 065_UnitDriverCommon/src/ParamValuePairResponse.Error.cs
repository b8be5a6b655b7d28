using System;

namespace UnitDriverCommon
{
    /// <summary>
    /// The error text a driver sets on a response pair it could not fill (010's stream URI for an
    /// unknown entity); empty when the pair holds a value.
    /// </summary>
    public partial class ParamValuePairResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public String Error { get; set; }
    }
}
