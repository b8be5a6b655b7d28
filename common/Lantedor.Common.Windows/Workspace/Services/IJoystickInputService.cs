// Written from its callers in 054 (the CCTV keyboard hands the joystick its protocol links to the keyboard): the
// workspace's joysticks.
using System;
using Lantedor.Synergis.Common.Interfaces.Joystick;

namespace Lantedor.Workspace.Services
{
    public interface IJoystickInputService
    {
        /// <summary>Looks for the joysticks attached again.</summary>
        void RefreshJoystickList();

        /// <summary>The joystick of that id; null when it is not attached.</summary>
        IJoystick GetJoystick(Guid joystickId);
    }
}
