// Written from its callers in 054 (the initial configuration wizard's recording page reads and changes the archiver
// agent's default drive): a drive of a disk group, as the agent keeps it in its drive groups' XML.
using System.Xml.Serialization;

namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    public class XmlDrive
    {
        /// <summary>The folder the drive's archive folder is made in (a Windows path, as the archiver's).</summary>
        public string FilePath { get; set; }

        /// <summary>The archive folder's name in FilePath.</summary>
        public string DestinationDirectoryName { get; set; }

        /// <summary>The space kept free on the drive, in megabytes.</summary>
        public uint MinDriveSpace { get; set; }

        public bool Enabled { get; set; }

        /// <summary>The archive folder: FilePath, then DestinationDirectoryName.</summary>
        [XmlIgnore]
        public string FullPath
        {
            get { return (FilePath ?? string.Empty).TrimEnd('\\') + "\\" + DestinationDirectoryName; }
        }
    }
}
