using System;
using Lantedor.Synergis.Common;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>The outcome of an update written to the directory: no error is a success.</summary>
    internal class EntityUpdateResult : IEntityUpdateResult
    {
        private readonly SystemError m_error;

        public EntityUpdateResult(SystemError error)
        {
            m_error = error;
        }

        public bool Success => m_error == null;
        public Guid Guid => m_error?.Guid ?? Guid.Empty;
        public Guid GuidParam => m_error?.GuidParam ?? Guid.Empty;
        public Exception Origin => m_error?.Origin;
    }
}
