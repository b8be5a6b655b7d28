using System;
using System.Threading.Tasks;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.LicensePlateManagement.ExternalSystem.Ccr;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;

namespace Lantedor.ParkingManagement.Services
{
    /// <summary>
    /// This is the parking management equivalent of the Lantedor.LicensePlateManagement IApp.
    /// It is the interface for a plugin to the licence plate management license plate management module.
    /// To the core, the parking management application appears as a black box which is capable of:
    /// <list type="bullet">
    /// <item> receiving read events and calendar events from the LPR Manager or LPR Unit for processing,
    /// <item> receiving configuration updates from the core,
    /// <item> receiving Database queries from the core,
    /// <item> receiving Actions from system actions,
    /// <item> and sending events to the system for routing by the core.
    /// </list>
    /// </summary>
    public interface IParkingManagementModule : IDisposable
    {
        /// <summary>
        /// Applies configuration updates pushed by the core.
        /// </summary>
        void UpdateConfiguration(XmlAutoVu configuration);

        /// <summary>
        /// Entry point for every plate read coming from the core.
        /// </summary>
        Task ProcessReadAsync(LprReadEvent read);

        /// <summary>
        /// Answers report queries such as session, event and occupancy reports.
        /// </summary>
        Task<QueryResultWrapper> ProcessReportQueryAsync(IParkingZoneReportQuery query);

        /// <summary>
        /// Handles system actions sent to the module.
        /// </summary>
        Task ProcessActionAsync(Lantedor.Synergis.Routables.Actions.Action action);
    }
}
