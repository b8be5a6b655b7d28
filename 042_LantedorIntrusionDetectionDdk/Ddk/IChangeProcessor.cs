using System.Threading.Tasks;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// What the role that loads the plug-ins does with each kind of queued change; a change picks its
    /// overload through <see cref="IChange.Visit"/>.
    /// </summary>
    public interface IChangeProcessor
    {
        Task Process(IIntrusionUnitOnlineStateChange change);
        Task Process(IIntrusionUnitTamperChange change);
        Task Process(IIntrusionUnitHardwareChange change);
        Task Process(ICustomEventUpdatedChange change);
        Task Process(IIntrusionAreaChange change);
        Task Process(IInputChange change);
    }
}
