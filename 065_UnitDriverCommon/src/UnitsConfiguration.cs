using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace UnitDriverCommon
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public class UnitsConfiguration
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ModelFamilyConfiguration", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<ModelFamilyConfiguration> ModelFamilyConfiguration
        {
            get => modelFamilyConfigurationField;
            set => modelFamilyConfigurationField = value;
        }

        // Collection of Model family configurations
        private List<ModelFamilyConfiguration> modelFamilyConfigurationField =
            new List<ModelFamilyConfiguration>();

        /// <summary>
        /// Finds the appropriate ModelFamilyConfiguration for a Model Family Name
        /// </summary>
        /// <param name="familyName">Model Family Name to find</param>
        /// <returns>The ModelFamilyConfiguration for that Model Family Name, Null if none can be found</returns>
        public ModelFamilyConfiguration FindModelFamilyConfiguration(string familyName)
        {
            if (familyName != null)
            {
                foreach (ModelFamilyConfiguration model in modelFamilyConfigurationField)
                {
                    if (familyName == model.FamilyName)
                    {
                        return model;
                    }
                }
            }
            return null;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/GenericPlusUnitDriver")]
    public class ModelFamilyConfiguration
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FamilyName
        {
            get => familyNameField;
            set => familyNameField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ParentFamilyName
        {
            get => parentFamilyNameField;
            set => parentFamilyNameField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Manufacturer
        {
            get => manufacturerField;
            set => manufacturerField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ModelName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public List<string> ModelList
        {
            get => modelListField;
            set => modelListField = value;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EntityCapsConfiguration UnitCapabilitiesConfiguration
        {
            get => unitCapabilitiesConfigurationField;
            set => unitCapabilitiesConfigurationField = value;
        }

        // Name of the model family
        private string familyNameField;

        // Name of the parent model family
        private string parentFamilyNameField;

        // Manufacturer of the model family
        private string manufacturerField;

        // Capabilities configuration of the units of this family
        private EntityCapsConfiguration unitCapabilitiesConfigurationField;

        //Collection of model names managed by this family.
        private List<string> modelListField = new List<string>();
    }
}
