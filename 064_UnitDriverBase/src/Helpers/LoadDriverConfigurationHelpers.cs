using System;
using System.IO;
using UnitDriverCommon;

namespace UnitDriverBase.Helpers
{
    /// <summary>
    /// Helper that provides Shared deserialization methods
    /// </summary>
    public static class LoadDriverConfigurationHelpers
    {
        /// <summary>
        /// Deserialize a given file
        /// </summary>
        /// <typeparam name="T">Type of the configuration Object in the file</typeparam>
        /// <param name="xmlFileName">Absolute Path the the xml file containing the Configuration</param>
        /// <param name="driverConfig">Filled by method</param>
        /// <returns>True if succeeded</returns>
        public static bool LoadDriverConfiguration<T>(string xmlFileName, out T driverConfig) where T : new()
        {
            // Any failure, whether a missing file or bad XML, is swallowed, and the caller gets
            // false plus a default-constructed T, never null.
            bool bRes = true;
            try
            {
                var configXml = File.ReadAllText(xmlFileName);
                driverConfig = (T)XmlInterfaceHelpers.XMLDeSerializeObject(configXml, typeof(T));
            }
            catch (Exception)
            {
                // An out parameter must be assigned on every path, so a fresh T is set here too.
                driverConfig = new T();
                bRes = false;
            }

            return bRes;
        }
    }
}
