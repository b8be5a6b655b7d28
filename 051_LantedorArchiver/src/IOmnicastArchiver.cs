using System;
using System.Collections.Generic;
using Lantedor;
using Lantedor.Archiver;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Entities.Entities;
using System.Threading.Tasks;

namespace Lantedor.Archiver
{
    /// <summary>
    /// The native archiver host, with both sync and async start and stop.
    /// </summary>
    public interface IOmnicastArchiver : IArchiver, IArchiverAgentService, IDisposable
    {
        Task StartAsync();
        void Start();

        Task StopAsync();
        void Stop();

        void DirectoryConnectionRecovered();
        void DirectoryConnectionLost();

        void EnableOmnicastArchiverConsole(bool enableConsole);
        void OmnicastArchiverConsoleCommand(string archiverCommand);

        bool IsRunning { get; }
        bool IsDisposed { get; }

        OmnicastArchiverConfig OmnicastArchiverConfig { get; set; }
        /// <summary>
        /// The flags limit which parts of the configuration are reapplied.
        /// </summary>
        void UpdateConfig(OmnicastArchiverConfig config, ArchiverAgentConfigChanges changes);

        /// <summary>
        /// Fires when debugger wants to ping all threads
        /// </summary>
        event EventHandler<EventArgs<Tuple<int, string>>> ThreadPing;

        /// <summary>
        /// Fires when a Di managed thread gets disposed
        /// </summary>
        event EventHandler<EventArgs<int>> UnregisterThread;

        /// <summary>
        /// Fires instead of calling HealthMonitoringClientController.PlatformMessageBase directly to indirect non-managed thread to app domain
        /// </summary>
        event EventHandler<OmnicastArchiverHealthEventArgs> HealthMessage;

        /// <summary>
        /// Fires to delete other related health messages
        /// </summary>
        event EventHandler<OmnicastArchiverClearHealthEventArgs> ClearHealthMessagesContaining;

        /// <summary>
        /// Fired when a source is unregistered
        /// </summary>
        event EventHandler<OmnicastArchiverSourceUnregisteredEventArgs> SourceUnregistered;

        /// <summary>
        /// Fired when the archiver should consider stopping
        /// </summary>
        event EventHandler<EventArgs> RequestAutoDestroy;

        /// <summary>
        /// Drops the given sources from the archiver.
        /// </summary>
        void RemoveUnusedSources(IEnumerable<UniqueSource> sources);

        /// <summary>
        /// originType is passed as an int, not as the enum.
        /// </summary>
        void RegisterSource(
            Guid collection,
            Guid encoder,
            Guid mediaType,
            Guid origin,
            int originType,
            Guid usage);

        /// <summary>
        /// The flag tells whether the database is lost or has recovered.
        /// </summary>
        void DatabaseLost(bool isLost);

        /// <summary>
        /// The flag tells whether a disk is lost or has recovered.
        /// </summary>
        void DiskLost(bool isLost);
    }

    public interface IOmnicastArchiverBuilder
    {
        Entities.IGxUIProxyAdapterArch CreateUIProxyAdapterArch();
        Entities.IGxArchiver CreateArchiver();
    }
}
