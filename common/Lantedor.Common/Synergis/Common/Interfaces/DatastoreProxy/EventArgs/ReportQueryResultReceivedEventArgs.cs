// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class ReportQueryResultReceivedEventArgs : System.EventArgs
    {
    }
}
