/*
 * Session exporter contract that adds a check for which session states a given exporter handles.
 */
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;

namespace Lantedor.ParkingManagement.Exports
{
    public interface ISessionEventExporter: IParkingDataExporter<IParkingSession>
    {
        bool SupportsSessionExport(SessionState sessionState);
    }
}
