using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;

namespace BCamUnitDriver.BCamServer
{
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class BCamSettings {
        
        private RecordingModeEnum recordingModeField;
        
        private PreRecordingModeEnum preRecordingModeField;
        
        private IRModeEnum iRModeField;
        
        private SilentModeEnum silentModeField;
        
        private StandByModeEnum standByModeField;

        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RecordingModeEnum RecordingMode {
            get {
                return this.recordingModeField;
            }
            set {
                this.recordingModeField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PreRecordingModeEnum PreRecordingMode {
            get {
                return this.preRecordingModeField;
            }
            set {
                this.preRecordingModeField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public IRModeEnum IRMode {
            get {
                return this.iRModeField;
            }
            set {
                this.iRModeField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SilentModeEnum SilentMode {
            get {
                return this.silentModeField;
            }
            set {
                this.silentModeField = value;
            }
        }
        
        [XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StandByModeEnum StandByMode {
            get {
                return this.standByModeField;
            }
            set {
                this.standByModeField = value;
            }
        }
    }
}
