// Written for ProxyReport's Error event (049), which hands on the ReportQueryError its reports throw.
using System;

namespace Lantedor.Synergis.Reporting
{
    public class ReportQueryErrorEventArgs : EventArgs
    {
        public ReportQueryErrorEventArgs(ReportQueryError error)
        {
            Error = error;
        }

        public ReportQueryError Error { get; private set; }
    }
}
