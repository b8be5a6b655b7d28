using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace UnitDriverCommon
{
    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnEvent
    {
        private System.Guid entityGuidField;
        private EventType eventTypeField;
        private bool initialStateField;
        private ParamValuePairContainer paramsField;
        private byte[] hexDataField;

        public OnEvent()
        {
            eventTypeField = EventType.Unknown;
            initialStateField = false;
            paramsField = new ParamValuePairContainer();
        }

        public OnEvent(EventType eventType, Guid entityGuid)
        {
            eventTypeField = eventType;
            EntityGuid = entityGuid;
            initialStateField = false;
            paramsField = new ParamValuePairContainer();
        }


        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EventType EventType
        {
            get
            {
                return this.eventTypeField;
            }
            set
            {
                this.eventTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool InitialState
        {
            get
            {
                return this.initialStateField;
            }
            set
            {
                this.initialStateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "hexBinary")]
        public byte[] hexData
        {
            get
            {
                return this.hexDataField;
            }
            set
            {
                this.hexDataField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Command
    {
        private System.Guid entityGuidField;
        private CommandType commandTypeField;
        private bool requiresResponseField;
        private ParamValuePairContainer paramsField;
        private byte[] hexDataField;

        public Command()
        {
            commandTypeField = CommandType.Unknown;
            requiresResponseField = true;
            paramsField = new ParamValuePairContainer();
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CommandType CommandType
        {
            get
            {
                return this.commandTypeField;
            }
            set
            {
                this.commandTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool RequiresResponse
        {
            get
            {
                return this.requiresResponseField;
            }
            set
            {
                this.requiresResponseField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "hexBinary")]
        public byte[] hexData
        {
            get
            {
                return this.hexDataField;
            }
            set
            {
                this.hexDataField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SetConfigParams
    {
        private System.Guid entityGuidField;

        private ParamValuePairContainer paramsField = new ParamValuePairContainer();
        [System.Xml.Serialization.XmlIgnoreAttribute()] public System.Collections.Generic.Dictionary<System.Guid, EntityCapsConfiguration> CapsToAllocate { get; } = new System.Collections.Generic.Dictionary<System.Guid, EntityCapsConfiguration>();
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OnCommand))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OnSetConfigParams))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OnGetCapabilitiesParams))]
    public class ResponseParams
    {
        private StatusCode statusCodeField;

        private string statusDetailsField;

        public ResponseParams()
        {
            statusCodeField = StatusCode.OK;
        }

        public ResponseParams(ResponseParams responseParams)
        {
            statusCodeField = responseParams.StatusCode;
            statusDetailsField = responseParams.StatusDetails;

        }

        public ResponseParams(StatusCode statusCode, String statusDetails)
        {
            statusCodeField = statusCode;
            statusDetailsField = statusDetails;
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StatusCode StatusCode
        {
            get
            {
                return this.statusCodeField;
            }
            set
            {
                this.statusCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StatusDetails
        {
            get
            {
                return this.statusDetailsField;
            }
            set
            {
                this.statusDetailsField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnConnect : ResponseParams
    {
        private List<ParamValuePairResponse> paramsField;

        public OnConnect()
        {
            paramsField = new List<ParamValuePairResponse>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<ParamValuePairResponse> Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
    }


    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnCommand : ResponseParams
    {
        private System.Guid entityGuidField;
        private CommandType commandTypeField;
        private List<ParamValuePairResponse> paramsField;

        public OnCommand()
        {
            commandTypeField = CommandType.Unknown;
            paramsField = new List<ParamValuePairResponse>();
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CommandType CommandType
        {
            get
            {
                return this.commandTypeField;
            }
            set
            {
                this.commandTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<ParamValuePairResponse> Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
    }




    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnSetConfigParams : ResponseParams
    {
        private System.Guid entityGuidField;

        private List<ParamValuePairResponse> paramsField;

        private bool streamNeedsToBeRestartedField;

        public OnSetConfigParams()
        {
            paramsField = new List<ParamValuePairResponse>();
            streamNeedsToBeRestartedField = false;
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<ParamValuePairResponse> Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool StreamNeedsToBeRestarted
        {
            get
            {
                return this.streamNeedsToBeRestartedField;
            }
            set
            {
                this.streamNeedsToBeRestartedField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnGetCapabilitiesParams : ResponseParams
    {

        private EntityCaps unitCapsField;

        private string firstAddFeatureSet;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EntityCaps UnitCaps
        {
            get
            {
                return this.unitCapsField;
            }
            set
            {
                this.unitCapsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FirstAddFeatureSet
        {
            get
            {
                return this.firstAddFeatureSet;
            }
            set
            {
                this.firstAddFeatureSet = value;
            }
        }
    }


    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DiscoveryCommand
    {
        private System.Guid entityGuidField;
        private DiscoveryCommandType discoveryCommandTypeField;
        private ParamValuePairContainer paramsField;

        public DiscoveryCommand()
        {
            discoveryCommandTypeField = DiscoveryCommandType.Unknown;
            paramsField = new ParamValuePairContainer();
        }


        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DiscoveryCommandType DiscoveryCommandType
        {
            get
            {
                return this.discoveryCommandTypeField;
            }
            set
            {
                this.discoveryCommandTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnDiscoveryCommand : ResponseParams
    {
        private System.Guid entityGuidField;
        private DiscoveryCommandType discoveryCommandTypeField;
        private List<ParamValuePairResponse> paramsField;

        public OnDiscoveryCommand()
        {
            paramsField = new List<ParamValuePairResponse>();
            discoveryCommandTypeField = DiscoveryCommandType.Unknown;
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DiscoveryCommandType DiscoveryCommandType
        {
            get
            {
                return this.discoveryCommandTypeField;
            }
            set
            {
                this.discoveryCommandTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<ParamValuePairResponse> Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
    }




    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnDiscoveryEvent
    {
        private System.Guid entityGuidField;
        private DiscoveryEventType discoveryEventTypeField;
        private ParamValuePairContainer paramsField;

        public OnDiscoveryEvent()
        {
            discoveryEventTypeField = DiscoveryEventType.Unknown;
            paramsField = new ParamValuePairContainer();
        }

        public OnDiscoveryEvent(DiscoveryEventType eventType)
        {
            discoveryEventTypeField = eventType;
            paramsField = new ParamValuePairContainer();
        }


        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DiscoveryEventType DiscoveryEventType
        {
            get
            {
                return this.discoveryEventTypeField;
            }
            set
            {
                this.discoveryEventTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Guid EntityGuid
        {
            get
            {
                return this.entityGuidField;
            }
            set
            {
                this.entityGuidField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
    }



    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnDiscoveryGetCaps
    {
        private ParamValuePairContainer paramsField;

        public OnDiscoveryGetCaps()
        {
            paramsField = new ParamValuePairContainer();
        }


        [System.Xml.Serialization.XmlElementAttribute("Params", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ParamValuePairContainer Params
        {
            get
            {
                return this.paramsField;
            }
            set
            {
                this.paramsField = value;
            }
        }
    }


    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FirmwareUpgradeParams
    {

        private string iPv4Field;

        private uint controlPortField;

        private string userNameField;

        private string passwordField;

        private bool refuseBasicAuthentication;

        private string firmwarePathField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IPv4
        {
            get
            {
                return this.iPv4Field;
            }
            set
            {
                this.iPv4Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint ControlPort
        {
            get
            {
                return this.controlPortField;
            }
            set
            {
                this.controlPortField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UserName
        {
            get
            {
                return this.userNameField;
            }
            set
            {
                this.userNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Password
        {
            get
            {
                return this.passwordField;
            }
            set
            {
                this.passwordField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool RefuseBasicAuthentication
        {
            get
            {
                return this.refuseBasicAuthentication;
            }
            set
            {
                this.refuseBasicAuthentication = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FirmwarePath
        {
            get
            {
                return this.firmwarePathField;
            }
            set
            {
                this.firmwarePathField = value;
            }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OnFirmwareUpgrade : ResponseParams
    {

    }
}
