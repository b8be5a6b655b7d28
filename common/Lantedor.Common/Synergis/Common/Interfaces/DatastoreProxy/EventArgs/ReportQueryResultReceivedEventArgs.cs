using System;
using System.Data;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>One role's answer to a report query.</summary>
    public class ReportQueryResultReceivedEventArgs : System.EventArgs
    {
        public ReportQueryResultReceivedEventArgs(Guid source, DataSet result)
        {
            Source = source;
            Result = result;
        }

        /// <summary>The role that answered.</summary>
        public Guid Source { get; private set; }

        public DataSet Result { get; private set; }
    }
}
