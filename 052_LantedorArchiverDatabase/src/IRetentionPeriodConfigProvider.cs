using System;
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database
{
    public interface IRetentionPeriodConfigProvider
    {
        /// <summary>
        /// Get the retention period a source, can return a null value if it can't find an answer from the config service.
        /// </summary>
        IAsyncResult BeginGetRetentionPeriod(UniqueSource src, AsyncCallback cb, object state);

        /// <summary>
        /// End Get the retention period a source, can return a null value if it can't find an answer from the config service.
        /// </summary>
        int? EndGetRetentionPeriod(IAsyncResult ar);
    }
}
