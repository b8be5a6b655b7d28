// Written from its callers in 037 (the Access Manager's entity updater is frozen for a batch of extension events).
using System;

namespace Lantedor.AccessControl.UnitManagement.Services
{
    /// <summary>Told when the processing of a batch of extension events begins and ends.</summary>
    public interface IExtensionsEventBatchAware
    {
        /// <summary>A batch begins; the cookie returned ends it.</summary>
        Guid BegunTransaction();

        void CompletedTransaction(Guid cookie);
    }
}
