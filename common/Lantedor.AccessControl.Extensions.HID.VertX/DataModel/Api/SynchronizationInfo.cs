/*
 * Carries the kind of synchronization that is running, fixed at construction, so code reporting on
 * it can tell the kinds apart.
 */
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>What a synchronization under way pushes.</summary>
    public class SynchronizationInfo
    {
        public SynchronizationInfo(VertXConstants.SynchronizationTypes synchronizationType)
        {
            SynchronizationType = synchronizationType;
        }

        public VertXConstants.SynchronizationTypes SynchronizationType { get; private set; }
    }
}
