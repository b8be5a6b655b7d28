/*
 * Event data naming a completed unit action and whether it succeeded, both fixed in the
 * constructor.
 */
using System;

namespace Lantedor.Synergis.DeviceExtension.VertX
{
    /// <summary>A unit action that completed, with its outcome.</summary>
    public class ActionCompletedEventArgs : EventArgs
    {
        public ActionCompletedEventArgs(string action, bool success)
        {
            Action = action;
            Success = success;
        }

        public string Action { get; private set; }

        public bool Success { get; private set; }
    }
}
