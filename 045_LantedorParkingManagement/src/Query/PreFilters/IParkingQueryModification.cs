using Lantedor.ParkingManagement.Database.Domain.Repository;

namespace Lantedor.ParkingManagement.Query.PreFilters
{
    /// <summary>
    /// Represent ParkingManagement specific pre queries filters.
    /// </summary>
    public interface IParkingQueryModification
    {
        /// <summary>
        /// Adjust a query prior to its execution.
        /// </summary>
        void Adjust(ParkingReportQuery queryToAdjust);
    }
}
