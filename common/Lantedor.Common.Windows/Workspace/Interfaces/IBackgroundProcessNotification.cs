// Written from its callers in 054 (a process of the background process notification service).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Workspace.Interfaces
{
    public interface IBackgroundProcessNotification
    {
        /// <summary>The process's result; null while it runs.</summary>
        Result? Result { get; }

        /// <summary>What shows the process's details (the callback it was added with).</summary>
        Action<Guid> ShowDetailedProgressCallback { get; }
    }
}
