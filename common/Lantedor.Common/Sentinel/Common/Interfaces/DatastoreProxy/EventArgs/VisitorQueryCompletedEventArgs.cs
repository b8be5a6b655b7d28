// Written from its callers: 040's visitor report (the visitor manager's query completion).
using System.Collections.Generic;
using Lantedor.Directory.Proxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>The end of a visitor query: whether it succeeded and the visitors it found.</summary>
    public class VisitorQueryCompletedEventArgs : System.EventArgs
    {
        public VisitorQueryCompletedEventArgs(int uniqueId, bool success, IList<IVisitorInfo> returnedVisitors)
        {
            UniqueId = uniqueId;
            Success = success;
            ReturnedVisitors = returnedVisitors ?? new List<IVisitorInfo>();
        }

        /// <summary>The cookie of the query.</summary>
        public int UniqueId { get; private set; }

        public bool Success { get; private set; }

        /// <summary>Why the query failed (040's visitor report shows it); null when it succeeded.</summary>
        public Lantedor.Synergis.Common.SystemError Error { get; set; }

        public IList<IVisitorInfo> ReturnedVisitors { get; private set; }
    }
}
