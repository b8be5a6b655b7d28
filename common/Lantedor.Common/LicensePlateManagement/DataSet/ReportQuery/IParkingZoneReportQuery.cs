// Written from its callers in 045 (a parking report query as the LPR role receives it).
using System;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public interface IParkingZoneReportQuery : IReportQuery, ICloneable
    {
        RetrieveImagesOptions RetrieveImagesOptions { get; }
    }
}
