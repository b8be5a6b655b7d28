
namespace Lantedor.AccessControl.UnitManagement.Services
{
    /// <summary>Plans and starts the offline synchronizations of the units.</summary>
    public class UnitOfflineSynchronizationSchedulerService
    {
        /// <summary>When a unit is to be synchronized next.</summary>
        public interface IAutomaticSyncScheduleStrategy
        {
        }

        /// <summary>How long a synchronization is put off when the unit asks.</summary>
        public interface IOfflineSynchronizationPushbackStrategy
        {
        }
    }
}
