using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Xml.Serialization;
using UnitDriverBase;

namespace BCamUnitDriver
{
    /// <summary>
    /// BCamDriverConfiguration.xml: the port the dock services listen on and, per hosted service,
    /// the file in BCamServerBindings that holds its WCF binding.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class BCamDriverConfiguration
    {
        public int PortNumber { get; set; }

        [XmlArrayItem("Binding")]
        public List<BCamBinding> BindingList { get; set; } = new List<BCamBinding>();
    }

    public class BCamBinding
    {
        /// <summary>The hosted service: WebServer or FileUpload.</summary>
        public string Service { get; set; }

        /// <summary>http or https.</summary>
        public string Protocol { get; set; }

        public string XmlFileName { get; set; }
    }

    public static class BCamLoadConfigurationHelpers
    {
        /// <summary>
        /// Builds the binding of one service from the WCF bindings section of its file.
        /// False, with an error trace, when the configuration names no file for it or the file
        /// cannot be read or applied.
        /// </summary>
        public static bool LoadBinding(string bindingsFolderPath, string serviceName, BCamDriverConfiguration driverConfig, bool secure, string driverName, out Binding binding)
        {
            binding = null;
            var protocol = secure ? "https" : "http";
            try
            {
                var entry = driverConfig.BindingList.Find(b => string.Equals(b.Service, serviceName, StringComparison.OrdinalIgnoreCase)
                                                            && string.Equals(b.Protocol, protocol, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    DebugTrace.Error(driverName, Guid.Empty, "No ", protocol, " binding configured for ", serviceName);
                    return false;
                }

                // The file is a configuration file holding one system.serviceModel/bindings section.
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
                DebugTrace.Error(driverName, Guid.Empty, "No binding in ", entry.XmlFileName);
            }
            catch (Exception exc)
            {
                DebugTrace.Error(driverName, Guid.Empty, "Error loading the ", serviceName, " binding: ", exc.Message);
            }
            return false;
        }
    }
}
