// Written from its callers in 051 (the thumbnail dispatcher, the archive persistence): the
// archive database a component works on.
using System;

namespace Lantedor.StreamManagement.Provider.Data
{
    public interface IArchivePersistence : IDisposable
    {
        /// <summary>The archiver that owns the database.</summary>
        Guid DatabaseOwner { get; }

        void Connect(string instance, string databaseName, string user, string password);
    }
}
