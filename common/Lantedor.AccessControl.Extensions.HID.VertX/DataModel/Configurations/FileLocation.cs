namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>A unit file: its path on the unit and its copy's path on this server.</summary>
    public class FileLocation
    {
        public FileLocation(string remotePath, string fileName)
        {
            RemotePath = remotePath;
            FileName = fileName;
        }

        public string RemotePath { get; private set; }

        public string FileName { get; private set; }
    }
}
