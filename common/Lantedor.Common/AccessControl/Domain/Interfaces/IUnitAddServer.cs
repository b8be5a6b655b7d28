using System;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Enrols new units (a client's add-unit request), answering the request's progress.</summary>
    public interface IUnitAddServer
    {
        void EnrollUnit(Guid sourceApplication, Guid requestId, byte extensionType, IUnitConnectionInfo target);
    }
}
