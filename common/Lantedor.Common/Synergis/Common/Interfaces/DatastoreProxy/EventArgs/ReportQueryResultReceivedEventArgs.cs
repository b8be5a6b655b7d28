using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    // Written from its callers in 044 and 054.
    /// <summary>One role's answer to a report query.</summary>
    public class ReportQueryResultReceivedEventArgs : System.EventArgs
    {
        public ReportQueryResultReceivedEventArgs(Guid source, System.Data.DataSet result)
        {
            Source = source;
            Result = result;
        }

        /// <summary>The role that answered.</summary>
        public Guid Source { get; private set; }

        public System.Data.DataSet Result { get; private set; }
    }
}
