using System.IO;

namespace Lantedor.ParkingManagement.Helper
{
    /// <summary>
    /// File-system access used by the exporters, kept behind an interface so exports can write to a
    /// replaceable directory implementation.
    /// </summary>
    public interface IExportDirectory
    {
        /// <summary>
        /// Checks whether the directory exists.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <returns></returns>
        bool DirectoryExists(string directoryPath);

        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <returns></returns>
        DirectoryInfo CreateDirectory(string directoryPath);

        /// <summary>
        /// Writes the XML to file.
        /// </summary>
        /// <typeparam name="TXml">The type of the t XML.</typeparam>
        /// <param name="xml">The XML.</param>
        /// <param name="exportPath">The export path.</param>
        void WriteXmlToFile<TXml>(TXml xml, string exportPath) where TXml : new();
    }
}
