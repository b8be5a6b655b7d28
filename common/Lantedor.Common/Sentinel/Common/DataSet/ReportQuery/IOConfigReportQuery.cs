using System;
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers (040's IO configuration report): the inputs, outputs and readers configured on the units,
// by the kind of entity they are listed for.
namespace Lantedor.Sentinel.Common.DataSet.ReportQuery
{
    public enum IOConfigurationQueryType
    {
        AccessPoints,
    }

    public class IOConfigReportQuery : ReportQueryBase
    {
        public IOConfigReportQuery(IOConfigurationQueryType queryType)
            : base(ReportQueryType.IOConfiguration, false)
        {
            QueryType = queryType;
        }

        public IOConfigurationQueryType QueryType { get; private set; }

        /// <summary>The devices (inputs, outputs, readers) listed.</summary>
        public Collection<Guid> Devices { get; set; }

        /// <summary>The access point groups whose devices are listed.</summary>
        public Collection<Guid> AccessPointGroups { get; set; }
    }
}
