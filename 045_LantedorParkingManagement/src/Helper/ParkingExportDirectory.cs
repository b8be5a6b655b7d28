using System.IO;
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Helper
{
    using Directory = System.IO.Directory;

    internal class ParkingExportDirectory : IExportDirectory
    {
        public bool DirectoryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        /// <summary>
        /// Creates all the directories in the specified path unless they already exist.
        /// </summary>
        /// <param name="directoryPath">Directory path to create</param>
        /// <returns>When the method completes, encapsulates a <see cref="DirectoryInfo"/> containing information about the subdirectory.
        /// This task that represents the asynchronous create directory operation. 
        /// If the method completes successfully, returns DirectoryInfo for the directory; otherwise, returns null.
        /// </returns>
        public DirectoryInfo CreateDirectory(string directoryPath)
        {
            // Null or empty paths return null instead of throwing.
            if (string.IsNullOrEmpty(directoryPath))
            {
                return null;
            }

            return Directory.CreateDirectory(directoryPath);
        }
        
        public void WriteXmlToFile<TXml>(TXml xml, string exportPath) where TXml : new()
        {
            // A null object or an empty path writes nothing and reports no error.
            if (xml == null || string.IsNullOrEmpty(exportPath))
            {
                return;
            }

            // The runtime type is used, so subclasses of TXml serialize with all their own
            // members.
            var serializer = new XmlSerializer(xml.GetType());
            var namespaces = new XmlSerializerNamespaces();
            // Registering an empty prefix removes the default xsi and xsd namespace declarations
            // from the root element.
            namespaces.Add(string.Empty, string.Empty);

            // StreamWriter overwrites any existing file at exportPath.
            using (var writer = new StreamWriter(exportPath))
            {
                serializer.Serialize(writer, xml, namespaces);
            }
        }
    }
}
