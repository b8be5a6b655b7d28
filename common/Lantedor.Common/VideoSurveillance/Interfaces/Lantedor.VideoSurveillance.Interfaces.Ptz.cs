using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    /// <summary>Arbitration of PTZ commands between users: privileges, priorities and locks.</summary>
    public interface IPtzManagementAgent
    {
        PtzManagementCommandStatus ValidatePtzCommand(IPtzCommand ptzCommand);
        void FlushAll();
    }
}
