// Written from its callers in 054 (the video module's Load): a platform service that lets a module set how a camera's
// PTZ preset is chosen (the callback gets the camera and the current preset and gives the chosen one, or null to
// remove it).
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IPlatformServiceSetup
    {
        void SetSelectPreset(Func<IBOCamera, int, int?> selectPreset);
    }
}
