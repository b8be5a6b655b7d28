// Written from their implementers and callers (ArchiverAgent, ArchiverAgentBridge, PtzManager,
// TestHookManager, IArchiver, IOmnicastArchiver).
using System;
using Lantedor.Data;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Archiver.Common.Interfaces
{
    /// <summary>What every service of the archiver agent tells: the agent it belongs to.</summary>
    public interface IArchiverAgentService
    {
        Guid AgentId { get; }
    }

    /// <summary>The agent's database side: its configuration in, its disk and usage reports out.</summary>
    public interface IDatabaseManager
    {
        event EventHandler<AvailableDiskSpaceEventArgs> AvailableDiskSpace;
        event EventHandler<DatabaseNotificationEventArgs> DatabaseNotificationReceived;
        event EventHandler<DatabaseUsageEventArgs> DatabaseUsage;

        void SetConfiguration(IDatabaseConfiguration databaseConfiguration);
    }

    /// <summary>Imports a media file into a camera's archive (the "VideoFileImporter" service).</summary>
    public interface IVideoFileImporter
    {
        void ImportVideoFile(Guid encoderGuid, string filePath, bool isDeleteFileOnSuccess, string collectionName, string timeZoneIndex, bool assumeDatesAsLocal);
    }
}
