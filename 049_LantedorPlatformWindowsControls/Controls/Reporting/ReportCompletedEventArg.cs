// Written from its callers (040's reports end a query with it): the Directory's end of a report query.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Reporting
{
    public class ReportCompletedEventArg : EventArgs
    {
        public ReportCompletedEventArg(ReportQueryCompletedEventArgs completion)
        {
            Completion = completion;
        }

        public ReportQueryCompletedEventArgs Completion { get; private set; }
    }
}
