// Written from its caller (047's smart-click, which opens a monitoring task on another monitor): the
// ids of the workspace's built-in tasks.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Tasks
{
    public static class TaskGuids
    {
        /// <summary>The monitoring task (the tiles of live video and events).</summary>
        public static readonly Guid Monitoring = new Guid("7c9d1e35-0a2b-4f8e-b5a4-3c61e0d2f917");
    }
}
