using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Xml.Serialization;
using UnitDriverBase;

namespace LanteBex
{
    /// <summary>
    /// SyravexNextivaDriverConfiguration.xml: the WCF binding file to use for each protocol of the
    /// Nextiva service URI (the files live in the SyravexNextivaBindings folder).
    /// </summary>
    [Serializable]
    [XmlRoot("SyravexNextivaDriverConfiguration", Namespace = "", IsNullable = false)]
    public class SyravexNextivaDriverConfiguration
    {
        private List<SyravexNextivaBinding> m_bindingList = new List<SyravexNextivaBinding>();

        [XmlArray("BindingList")]
        [XmlArrayItem("Binding")]
        public List<SyravexNextivaBinding> BindingList
        {
            get { return m_bindingList; }
            set { m_bindingList = value; }
        }
    }

    /// <summary>One protocol (http, https) and the name of its binding file.</summary>
    [Serializable]
    public class SyravexNextivaBinding
    {
        [XmlElement("Protocol")]
        public string Protocol { get; set; }

        [XmlElement("XmlFileName")]
        public string XmlFileName { get; set; }
    }

    /// <summary>Builds the Nextiva service binding from the binding file the configuration names.</summary>
    public static class LoadConfigurationHelper
    {
        /// <summary>
        /// Picks the binding file for the scheme of <paramref name="serviceUri"/>, reads its
        /// system.serviceModel/bindings section and returns the first binding configured there.
        /// False (and a null binding) when no file matches or it cannot be read.
        /// </summary>
        public static bool LoadBinding(string bindingsFolderPath, SyravexNextivaDriverConfiguration driverConfig, string serviceUri, out Binding binding)
        {
            binding = null;
            try
            {
                string scheme = new Uri(serviceUri).Scheme;
                SyravexNextivaBinding entry = driverConfig.BindingList.Find(b => string.Equals(b.Protocol, scheme, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    DebugTrace.Error(CLanteBex.DebugName, Guid.Empty, "No binding configured for the protocol ", scheme);
                    return false;
                }

                var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(bindingsFolderPath, entry.XmlFileName) };
                var bindingsSection = (BindingsSection)ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None).GetSection("system.serviceModel/bindings");
                foreach (BindingCollectionElement collection in bindingsSection.BindingCollections)
                {
                    if (collection.ConfiguredBindings.Count > 0)
                    {
                        binding = (Binding)Activator.CreateInstance(collection.BindingType);
                        collection.ConfiguredBindings[0].ApplyConfiguration(binding);
                        return true;
                    }
                }
                DebugTrace.Error(CLanteBex.DebugName, Guid.Empty, "No binding in ", entry.XmlFileName);
            }
            catch (Exception exc)
            {
                DebugTrace.Error(CLanteBex.DebugName, Guid.Empty, "Error loading the Nextiva binding: ", exc.Message);
            }
            return false;
        }
    }
}
