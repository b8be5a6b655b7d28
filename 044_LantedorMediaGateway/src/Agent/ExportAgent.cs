/*
 * Holds the agent's export sessions in a locked dictionary keyed by a fresh Guid string. Each
 * Create method builds one session type through Add, which gives it a directory named by its id.
 * StartExportAsync starts a session and schedules its removal once it finishes and the lifetime
 * delay passes. CancelAsync removes a session at once, and OnDispose disposes whatever is left.
 * Every public method completes synchronously and returns an already completed task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// The agent's exports: each is created in a directory of its own under the export working
    /// directory, started on request, and dropped (its files deleted) once it has ended and the
    /// export files' lifetime has passed, or when cancelled.
    /// </summary>
    internal class ExportAgent : Loggable, IExportListener
    {
        /// <summary>
        /// The proxy, limiter and exporter factory are used only to be handed to each new session.
        /// </summary>
        private readonly IMediaGatewayAgentProxy m_proxy;
        private readonly IRequestLimiter m_requestLimiter;
        private readonly IMediaExporterFactory m_exporterFactory;
        private readonly AgentConfiguration m_configuration;
        /// <summary>
        /// Guarded by locking itself. Every lookup and change takes that lock, and sessions are
        /// disposed only after it is released.
        /// </summary>
        private readonly Dictionary<string, ExportSession> m_sessions = new Dictionary<string, ExportSession>();

        public ExportAgent(IMediaGatewayAgentProxy proxy, IRequestLimiter requestLimiter, IMediaExporterFactory exporterFactory, AgentConfiguration configuration)
        {
            m_proxy = proxy;
            m_requestLimiter = requestLimiter;
            m_exporterFactory = exporterFactory;
            m_configuration = configuration;
            // Creates the working directory up front, with no error if it already exists, because
            // session directories are placed beneath it.
            System.IO.Directory.CreateDirectory(configuration.ExportWorkingDirectory);
        }

        public Task<StringId<ExportId>> CreateExportAsfAsync(Guid cameraId, Guid userId, DateTimeRange timeRange, bool exportAudio, bool displayDateTime,
            bool displayCameraName, ExportNotificationClient notificationClient = null)
        {
            // The Create methods differ only in the session type and its options; the lambda
            // receives the session's directory from Add.
            return Add(directory => new ExportSessionAsf(m_proxy, m_requestLimiter, m_exporterFactory, directory, cameraId, userId, timeRange, exportAudio, displayDateTime, displayCameraName, notificationClient));
        }

        public Task<StringId<ExportId>> CreateExportG64xAsync(Guid cameraId, Guid userId, DateTimeRange timeRange, string encryptionKey = null, ExportNotificationClient notificationClient = null)
        {
            return Add(directory => new ExportSessionG64x(m_proxy, m_requestLimiter, m_exporterFactory, directory, cameraId, userId, timeRange, encryptionKey, notificationClient));
        }

        public Task<StringId<ExportId>> CreateExportG64Async(Guid cameraId, Guid userId, DateTimeRange timeRange, string encryptionKey = null, ExportNotificationClient notificationClient = null)
        {
            return Add(directory => new ExportSessionG64(m_proxy, m_requestLimiter, m_exporterFactory, directory, cameraId, userId, timeRange, encryptionKey, notificationClient));
        }

        public Task<StringId<ExportId>> CreateExportMp4Async(Guid cameraId, Guid userId, DateTimeRange timeRange, bool exportAudio, ExportNotificationClient notificationClient = null)
        {
            return Add(directory => new ExportSessionMp4(m_proxy, m_requestLimiter, m_exporterFactory, directory, cameraId, userId, timeRange, exportAudio, notificationClient));
        }

        public Task StartExportAsync(StringId<ExportId> exportId)
        {
            var session = Get(exportId);
            // Get throws KeyNotFoundException for an unknown id before anything starts.
            session.StartExport();
            // The session's files are kept for the export files' lifetime once it has ended, so
            // the client has time to fetch them.
            session.ContinueWith(() => Task.Delay(m_configuration.ExportFilesLifetime).ContinueWith(_ => Remove(exportId)));
            // Returns once the session is started and its removal scheduled, without waiting for
            // either.
            return Task.FromResult(true);
        }

        public Task<ExportSession> GetExportSessionAsync(StringId<ExportId> exportId)
        {
            // Returns the live session object, and an unknown id throws at the call instead of
            // faulting the task.
            return Task.FromResult(Get(exportId));
        }

        public Task CancelAsync(StringId<ExportId> exportId)
        {
            // The session is cancelled before it is removed and disposed.
            Get(exportId).Cancel();
            Remove(exportId);
            return Task.FromResult(true);
        }

        private Task<StringId<ExportId>> Add(Func<string, ExportSession> create)
        {
            // The same id text names the session's directory, so each export gets a directory of
            // its own.
            var id = new StringId<ExportId>(Guid.NewGuid().ToString());
            // The session is built before the lock is taken, so a slow or throwing constructor
            // holds no lock and leaves no entry in the dictionary.
            var session = create(Path.Combine(m_configuration.ExportWorkingDirectory, id.ToString()));
            lock (m_sessions)
                m_sessions[id] = session;
            Logger.Info?.Trace($"Export {id} created ({session.GetType().Name})");
            return Task.FromResult(id);
        }

        /// <exception cref="KeyNotFoundException">No export has the id.</exception>
        private ExportSession Get(StringId<ExportId> exportId)
        {
            lock (m_sessions)
            {
                if (m_sessions.TryGetValue(exportId, out var session))
                    return session;
            }
            // Thrown after the lock has been released.
            throw new KeyNotFoundException($"No export {exportId}.");
        }

        private void Remove(StringId<ExportId> exportId)
        {
            ExportSession session;
            lock (m_sessions)
            {
                // An id that is already gone returns at once, so the delayed removal after a
                // cancel does not dispose the session twice.
                if (!m_sessions.TryGetValue(exportId, out session))
                    return;
                m_sessions.Remove(exportId);
            }
            // Disposed outside the lock, so a slow dispose does not block other export calls.
            session.Dispose();
        }

        protected override void OnDispose()
        {
            List<ExportSession> sessions;
            lock (m_sessions)
            {
                // Takes a snapshot and clears under the lock, then disposes afterwards; a
                // scheduled removal that fires later finds nothing to remove.
                sessions = new List<ExportSession>(m_sessions.Values);
                m_sessions.Clear();
            }
            sessions.ForEach(s => s.Dispose());
            // Base disposal runs last, after every session has been disposed.
            base.OnDispose();
        }
    }

    /// <summary>Makes the media engine's exporters.</summary>
    internal class MediaExporterFactory : IMediaExporterFactory
    {
        /// <summary>
        /// A new exporter on every call, so exports share no exporter.
        /// </summary>
        public IMediaExporter Create() => new Lantedor.Media.Exporters.MediaExporter();
    }

    /// <summary>Makes the agent's connection to the Directory: a client connection of the platform, logged on with the agent's credentials.</summary>
    internal class MediaGatewayAgentProxyBuilder : IMediaGatewayAgentProxyBuilder
    {
        public IMediaGatewayAgentProxy Build(string directory, Lantedor.Platform.Interfaces.Security.ILoginCredential cred, Guid roleEntityGuid, Guid serverGuid, List<Guid> allowedUsers)
        {
            // Each call creates a new datastore proxy and passes it, with the directory,
            // credential, role, server and allowed users, to a new agent proxy.
            return new MediaGatewayAgentProxy(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.DatastoreProxyFactory.Create(), directory, cred, roleEntityGuid, serverGuid, allowedUsers);
        }
    }
}
