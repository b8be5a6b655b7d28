// Written from its callers in 054 (the camera hardware page edits a PTZ camera's lock and idle settings in it; its
// XAML is not in the checkout: this plainest form holds the values it is given and hands them back unchanged).
using System;
using System.Windows;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public class PtzConfigDialog : Window, IDisposable
    {
        /// <summary>How long a user's lock on the camera lasts, and after how long idle the idle command runs.</summary>
        public int LockDelay { get; set; }
        public int IdleDelay { get; set; }

        /// <summary>What the camera does when idle (a preset, a pattern, ...) and its number.</summary>
        public PtzIdleActionType IdleCommand { get; set; }
        public int IdleCommandNumber { get; set; }

        public void Dispose()
        {
        }
    }
}
