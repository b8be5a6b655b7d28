// Written from its callers (040's reports raise it after merging a batch of rows): how far the query has come and
// which role the batch came from.
using System;

namespace Lantedor.Synergis.Reporting
{
    public class DataReceivedEventArgs : EventArgs
    {
        public DataReceivedEventArgs()
        {
        }

        public DataReceivedEventArgs(double progress, Guid querySource, string progressState)
        {
            Progress = progress;
            QuerySource = querySource;
            ProgressState = progressState;
        }

        public double Progress { get; private set; }

        public Guid QuerySource { get; private set; }

        public string ProgressState { get; private set; }
    }
}
