using System;
using System.Xml.Serialization;

namespace TelroVex
{
    /// <remarks/>
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
   [System.SerializableAttribute()]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   [System.Xml.Serialization.XmlRootAttribute("AnalogVideoSettings", Namespace="", IsNullable=false)]
   public class AnalogVideoSettings   : Xml_Messages.IDrasaNoXmlMessage
   {
      private string idField;

      private Channel[] channelField;


      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute()]
      public string id
      {
         get
         {
            return this.idField;
         }
         set
         {
            this.idField = value;
         }
      }

      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("Channel")]
      public Channel[] Channel
      {
         get
         {
            return this.channelField;
         }
         set
         {
            this.channelField = value;
         }
      }

      [XmlIgnore]
      public string CgiName
      {
         get { return "AnalogVideoSettings"; }
      }


   }
}
