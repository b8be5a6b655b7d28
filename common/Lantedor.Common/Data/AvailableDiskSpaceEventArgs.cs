/*
 * Event data for one disk of a database server: the server, the disk name and the free space
 * reported for it, all fixed at construction.
 */
using System;

namespace Lantedor.Data
{
    /// <summary>The free space left on a database server's disk.</summary>
    public class AvailableDiskSpaceEventArgs : EventArgs
    {
        public AvailableDiskSpaceEventArgs(string dataServer, string diskName, long availableDiskSpace)
        {
            DataServer = dataServer;
            DiskName = diskName;
            AvailableDiskSpace = availableDiskSpace;
        }

        public string DataServer { get; private set; }
        public string DiskName { get; private set; }
        public long AvailableDiskSpace { get; private set; }
    }
}
