// Written from its callers (040's IO configuration report): asks the access-control roles for the devices of their
// units; the answer comes with the cookie BeginIOConfigQuery returned.
using System.Data;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IIOConfigurationManager
    {
        int BeginIOConfigQuery(IOConfigReportQuery query);

        event VoidDelegate<int, bool, DataTable, SystemError> EventIOConfigQueryCompleted;
    }
}
