using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Security;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Xml.Serialization;

using Cameras.Common;

namespace OnSSIUnitDriver
{
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class OnSSIDriverConfiguration
    {
        private List<OnSSIBinding> bindingListField = new List<OnSSIBinding>();
        [System.Xml.Serialization.XmlArrayAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Binding")]
        public List<OnSSIBinding> BindingList
        {
            get
            {
                return this.bindingListField;
            }
            set
            {
                this.bindingListField = value;
            }
        }
    }

    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class OnSSIBinding
    {

        private string protocolField;

        private string xmlFileNameField;
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Protocol
        {
            get
            {
                return this.protocolField;
            }
            set
            {
                this.protocolField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string XmlFileName
        {
            get
            {
                return this.xmlFileNameField;
            }
            set
            {
                this.xmlFileNameField = value;
            }
        }
    }

    

    public class OnSSILoadConfigurationHelpers
    {
        public static bool LoadBinding(string bindingsFolderPath, OnSSIDriverConfiguration driverConfig, Uri onSSIServiceUri, out Binding onSSIServicebinding)
        {
            bool retVal = false;
            onSSIServicebinding = null;

            try
            {
                String requestedBindingStr = findBindingByProtocol(onSSIServiceUri.Scheme, bindingsFolderPath, driverConfig);

                if (requestedBindingStr.Length > 0)
                {
                    BindingsSection bindingSection = (BindingsSection)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("system.serviceModel/bindings");

                    bindingSection.SectionInformation.SetRawXml(String.Format("<bindings>{0}</bindings>", requestedBindingStr));
                    // Mono's SetRawXml only stores the text; there the section is read from it as .NET does.
                    if (Type.GetType("Mono.Runtime") != null) typeof(ConfigurationSection).GetMethod("DeserializeSection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(bindingSection, new object[] { System.Xml.XmlReader.Create(new StringReader(String.Format("<bindings>{0}</bindings>", requestedBindingStr))) });

                    BindingCollectionElement bindingCollectionElement = null;
                    foreach (BindingCollectionElement building in bindingSection.BindingCollections)
                    {
                        if (building.ConfiguredBindings.Count > 0)
                        {
                            bindingCollectionElement = building;
                            break;
                        }

                    }

                    onSSIServicebinding = (Binding)bindingCollectionElement.BindingType.Assembly.CreateInstance(bindingCollectionElement.BindingType.FullName);
                    
                    bindingCollectionElement.ConfiguredBindings[0].ApplyConfiguration(onSSIServicebinding); //get binding corresponding to endpoint from config file

                    retVal = true;
                }
            }
            catch
            {
            }
            return retVal;
        }

        private static String findBindingByProtocol(String protocolStr, String bindingFolderPath, OnSSIDriverConfiguration driverConfig)
        {
            string requestedBindingFile = "";

            foreach(OnSSIBinding ob in driverConfig.BindingList)
            {
                if(ob.Protocol.ToLower() == protocolStr.ToLower())
                {
                    requestedBindingFile = ob.XmlFileName;
                    break;
                }
            }
            string requestedBindingText = "";

            if(requestedBindingFile.Length > 0)
            {
                try
                {
                    requestedBindingText = File.ReadAllText(bindingFolderPath + requestedBindingFile);
                }
                catch
                {
                }
            }
            return requestedBindingText;
        }
    }
}
