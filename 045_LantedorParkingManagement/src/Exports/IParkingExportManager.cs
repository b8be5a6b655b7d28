using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;

namespace Lantedor.ParkingManagement.Exports
{
    /// <summary>
    /// Parking export manager
    /// </summary>
    public interface IParkingExportManager
    {
        /// <summary>
        /// Tells whether any exporter is active for the given session state, so callers can skip
        /// building an export when none is.
        /// </summary>
        bool IsSessionExportActive(SessionState sessionState);
        
        /// <summary>
        /// Gets a value indicating whether this instance is occupancy export active.
        /// </summary>
        bool IsOccupancyExportActive { get; }
        
        /// <summary>
        /// Gets a value indicating whether exports are active.
        /// </summary>
        bool AreExportsOn { get;  }
        
        /// <summary>
        /// Starts this instance.
        /// </summary>
        void Start();
        
        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        ExportStatus ModuleStatus { get; }
        
        /// <summary>
        /// Occurs when status has changed.
        /// </summary>
        event System.EventHandler<StatusChangedEventArgs> StatusChanged;
        
        /// <summary>
        /// Gets a value indicating whether instance is in an operable state.
        /// </summary>
        bool IsInOperableState { get; }
        
        /// <summary>
        /// Exports the session event asynchronous.
        /// </summary>
        /// <param name="parkingSession">The parking session.</param>
        /// <param name="sessionState">State of the session.</param>
        /// <returns></returns>
        Task ExportSessionEventAsync(IParkingSession parkingSession, SessionState sessionState);
        
        /// <summary>
        /// Exports the occupancy asynchronous.
        /// </summary>
        /// <param name="occupancies">The occupancies.</param>
        /// <returns></returns>
        Task ExportOccupancyAsync(ICollection<ParkingStatistic> occupancies);
    }
}
