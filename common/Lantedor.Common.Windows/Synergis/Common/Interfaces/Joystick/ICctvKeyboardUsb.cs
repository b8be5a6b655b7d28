// Written from its callers in 054 (CctvExternalKeyboard): a CCTV keyboard on USB, with its joystick.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Joystick
{
    /// <summary>A CCTV keyboard connected over USB; serial keyboards do not implement it.</summary>
    public interface ICctvKeyboardUsb : ICctvKeyboard
    {
        /// <summary>The joystick built into the keyboard, or Guid.Empty.</summary>
        Guid LinkedJoystick { get; }

        int ProductId { get; }

        int VendorId { get; }

        void OnKeyboardConnected();

        void OnKeyboardDisconnected();

        void SetJoystick(IJoystick joystick);
    }
}
