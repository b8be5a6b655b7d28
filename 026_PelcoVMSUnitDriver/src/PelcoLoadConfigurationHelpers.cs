using System;
using System.Configuration;
using System.IO;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Text;
using PelcoVMSUnitDriver.PortForwarding;
using System.Security.Cryptography.X509Certificates;
using UnitDriverBase;
using UnitDriverCommon;

namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// This class contains functionality for handling loading configurationfiles for this plugin
    /// </summary>
    public class PelcoLoadConfigurationHelpers
    {
        /// <summary>
        /// This method will try to load the first found binding for the given protocol
        /// </summary>
        /// <param name="bindingsFolderPath">The path where the binding configuration files are located</param>
        /// <param name="driverConfig">The driver's configuration</param>
        /// <param name="pelcoVMSServiceUri">Used to determine the service scheme that is passed to findBindingByProtocol</param>
        /// <param name="debugName">The debug name that will be used for debug messages. It should be the name of the calling function.</param>
        /// <param name="pelcoVMSServicebinding">The binding we searching for</param>
        /// <returns></returns>
        public static bool LoadBinding(string bindingsFolderPath, PelcoVMSDriverConfiguration driverConfig, 
                                        Uri pelcoVMSServiceUri, string debugName, out Binding pelcoVMSServicebinding)
        {
            bool bindingFound = false;
            pelcoVMSServicebinding = null;
            try
            {
                // Only the URI scheme picks the binding file, compared case-insensitively, so
                // "HTTPS" and "https" share a binding.
                var bindingContents = findBindingByProtocol(pelcoVMSServiceUri.Scheme, bindingsFolderPath, driverConfig, debugName);
                // An empty string means no matching scheme or an unreadable file; both were
                // already logged by the lookup.
                if (bindingContents.Length > 0)
                {
                    Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    var bindingSection = BindingsSection.GetSection(config);
                    // Replaces the bindings section of the in-memory exe configuration with the
                    // file's raw XML so WCF can parse it as normal config.
                    bindingSection.SectionInformation.SetRawXml(string.Format("<bindings>{0}</bindings>", bindingContents));
                    // Mono's SetRawXml only stores the text; there the section is read from it as .NET does.
                    if (Type.GetType("Mono.Runtime") != null) typeof(ConfigurationSection).GetMethod("DeserializeSection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(bindingSection, new object[] { System.Xml.XmlReader.Create(new StringReader(string.Format("<bindings>{0}</bindings>", bindingContents))) });

                    BindingCollectionElement bce = null;
                    // Takes the first binding collection with at least one configured binding; any
                    // further bindings in the file are ignored.
                    foreach (BindingCollectionElement ce in bindingSection.BindingCollections)
                    {
                        if (ce.ConfiguredBindings.Count > 0)
                        {
                            bce = ce;
                            break;
                        }
                    }

                    // If no collection had a binding, bce stays null and this throws; the catch
                    // below logs it and the method returns false.
                    pelcoVMSServicebinding = (Binding)bce.BindingType.Assembly.CreateInstance(bce.BindingType.FullName);

                    // Only the first configured binding of that collection is applied to the new
                    // instance.
                    bce.ConfiguredBindings[0].ApplyConfiguration(pelcoVMSServicebinding);
                    bindingFound = true;
                }
                else
                {
                    DebugTrace.Error(debugName, System.Guid.Empty, "Could not load binding. The binding file was empty.");
                }
            }
            catch (Exception e)
            {
                // Any failure, including a null driver config, ends here; the out binding may
                // already be set even though false is returned.
                var sb = new StringBuilder("Error while loading binding: ");
                sb.Append(e.Message);
                if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                {
                    sb.Append(" Inner exception: ").Append(e.InnerException.Message);
                }

                DebugTrace.Error(debugName, System.Guid.Empty, sb.ToString());
            }

            return bindingFound;
        }

        /// <summary>
        /// This method will find the first found binding for the given scheme in the given folder
        /// </summary>
        /// <param name="protocolStr">The service scheme to try to find a binding for</param>
        /// <param name="bindingFolderPath">The path where the binding configuration files are located</param>
        /// <param name="driverConfig">The driver's configuration</param>
        /// <param name="debugName">The debug name that will be used for debug messages. It should be the name of the calling function.</param>
        /// <returns>The binding contents if the binding was found, an empty string if not</returns>
        private static string findBindingByProtocol(string protocolStr, string bindingFolderPath, 
                                                PelcoVMSDriverConfiguration driverConfig, string debugName)
        {
            if (driverConfig == null)
            {
                // Caught by LoadBinding, so a missing config surfaces only as a logged error and a
                // false result.
                throw new Exception("Could not load the driver config.");
            }

            string bindingFileName = "";
            foreach (PelcoVMSBinding binding in driverConfig.BindingList)
            {
                // First matching entry wins when several bindings share a protocol.
                if (binding.Protocol.ToLower() == protocolStr.ToLower())
                {
                    bindingFileName = binding.XmlFileName;
                    break;
                }
            }
            
            string bindingContents = "";
            if (bindingFileName.Length > 0)
            {
                try
                {
                    // Plain concatenation, so bindingFolderPath must end with a path separator.
                    bindingContents = File.ReadAllText(bindingFolderPath + bindingFileName);
                }
                catch (Exception e)
                {
                    var sb = new StringBuilder("Error when reading binding file: ");
                    sb.Append(e.Message);
                    if (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                    {
                        sb.Append(" Inner exception: ").Append(e.InnerException.Message);
                    }

                    DebugTrace.Error(debugName, System.Guid.Empty, sb.ToString());
                }
            }
            else
            {
                DebugTrace.Error(debugName, System.Guid.Empty, "Service scheme not found in the driver config. Scheme: ", protocolStr);
            }
            
            return bindingContents;
        }

        /// <summary>
        /// This function loads port forwarding info from a file
        /// </summary>
        /// <param name="xmlFileName">The path and filename of the file port forwarding information file</param>
        /// <param name="forwardedportMap">The forwarded port mapping will be stored in this variable</param>
        /// <returns>True if loading the ports succeeded and false if not</returns>
        internal static bool LoadPortMap(string xmlFileName, out PortMap forwardedportMap)
        {
            forwardedportMap = null;
            try
            {
                // Any read or deserialisation failure yields false with a null map; nothing is
                // logged.
                string portMapContents = File.ReadAllText(xmlFileName);
                forwardedportMap = (PortMap)XmlInterfaceHelpers.XMLDeSerializeObject(portMapContents, typeof(PortMap));
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method will get the client certificate from the file system
        /// </summary>
        /// <param name="clientCertificatesPath">The path where the client certificates are located</param>
        /// <param name="serviceUri">Uri used to determine the file name of the client certificate</param>
        /// <param name="clientCertificatePassword">The password to use for the client certificate</param>
        /// <param name="debugName">The debug name that will be used for debug messages. It should be the name of the calling function.</param>
        /// <returns></returns>
        public static X509Certificate2 LoadClientCertificate(string clientCertificatesPath, Uri serviceUri, string clientCertificatePassword, string debugName)
        {
            X509Certificate2 clientCertificate = null;
            // The file name comes from the service host and port, e.g. host cam1 port 443 gives
            // "cam1_443_CLIENT.pfx"; the path must end with a separator.
            string clientCertificateFileName = clientCertificatesPath + serviceUri.DnsSafeHost + "_" + serviceUri.Port + "_CLIENT.pfx";
            DebugTrace.Info(debugName, System.Guid.Empty, "Client certificate path: ", clientCertificateFileName);
            if (File.Exists(clientCertificateFileName))
            {
                try
                {
                    // A wrong password or bad file is logged and null is returned, never thrown.
                    clientCertificate = new X509Certificate2(clientCertificateFileName, clientCertificatePassword);
                    DebugTrace.Info(debugName, System.Guid.Empty, "Client certificate loaded.");
                }
                catch (Exception e)
                {
                    DebugTrace.Error(debugName, System.Guid.Empty, "Client certificate loading failed. Exception: ", e.Message);
                    if (e.InnerException != null)
                    {
                        DebugTrace.Error(debugName, System.Guid.Empty, "Inner Exception: ", e.InnerException.Message);
                    }
                }
            }
            else
            {
                DebugTrace.Error(debugName, System.Guid.Empty, "Client certificate not found. path: ", clientCertificateFileName);
            }

            return clientCertificate;            
        }
    }
}
