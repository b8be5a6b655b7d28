using Lantedor.ParkingManagement.Database.Domain.Repository;

namespace Lantedor.ParkingManagement.Query.PreFilters
{
    /// <summary>
    /// Represents an adjustment to a <see cref="ParkingReportQuery"/>.
    /// </summary>
    public interface IParkingQueryModification
    {
        /// <summary>
        /// Modifies the query it is given in place, before that query runs.
        /// </summary>
        void Adjust(ParkingReportQuery queryToAdjust);
    }
}
