using System.IO;

namespace Lantedor.Synergis.DeviceExtension.VertX
{
    /// <summary>What a unit still needs after its firmware was upgraded, kept in a file across restarts.</summary>
    public class PostFirmwareUpgradeOperations
    {
        public bool Pending { get; set; }

        public bool InterfaceUpdate { get; set; }

        public bool InterfaceDiscovery { get; set; }

        /// <summary>The operations the file names; none when there is no file.</summary>
        public static PostFirmwareUpgradeOperations Load(string path)
        {
            var operations = new PostFirmwareUpgradeOperations();
            if (path == null || !File.Exists(path))
                return operations;
            var fields = File.ReadAllText(path).Trim().Split(';');
            operations.Pending = fields.Length > 0 && fields[0] == "1";
            operations.InterfaceUpdate = fields.Length > 1 && fields[1] == "1";
            operations.InterfaceDiscovery = fields.Length > 2 && fields[2] == "1";
            return operations;
        }

        public void Save(string path)
        {
            if (path == null)
                return;
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, (Pending ? "1" : "0") + ";" + (InterfaceUpdate ? "1" : "0") + ";" + (InterfaceDiscovery ? "1" : "0"));
        }
    }
}
