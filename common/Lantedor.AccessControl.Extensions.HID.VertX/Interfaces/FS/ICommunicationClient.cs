using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>
    /// The connection to one VertX controller: its command channel, its file system and the alarms
    /// it pushes. The async calls throw when the controller refuses or does not answer.
    /// </summary>
    public interface ICommunicationClient : IDisposable
    {
        /// <summary>This side's address on the connection, once connected.</summary>
        IPEndPoint LocalEndPoint { get; }

        /// <summary>The controller's MAC address, known once connected.</summary>
        PhysicalAddress MacAddress { get; }

        event EventHandler<EventArgs<Alarm>> Alarm;

        /// <summary>Raised with the reason when the connection ends without Dispose.</summary>
        event EventHandler<EventArgs<string>> Disconnected;

        Task ConnectVertXAsync(CancellationToken token);

        /// <summary>Pings the controller every few seconds; a ping left unanswered ends the connection.</summary>
        Task StartWatchDogAsync(CancellationToken token);

        Task StopWatchDogAsync(CancellationToken token);

        bool DownloadFile(string remotePath, string localPath);

        Task DownloadFileAsync(string remotePath, string localPath, CancellationToken token);

        bool UploadFile(string remotePath, string localPath);

        Task<bool> UploadFileAsync(string remotePath, string localPath, CancellationToken token);

        bool UploadFileStream(string remotePath, Stream localFile);

        bool DeleteFile(string remotePath);

        void RebootUnit();

        /// <summary>Sends a controller message ("CODE;LENGTH;fields;") and returns its answer (empty when it gives none).</summary>
        string SendVertXCommand(string command);
    }
}
