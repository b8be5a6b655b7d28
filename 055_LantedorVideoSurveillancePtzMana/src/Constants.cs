/*
 * Shared defaults for camera idle and lock delays, and the bounds of the PTZ priority range, where
 * a smaller number means a higher priority.
 */
using System;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    public static class Constants
    {
        public static readonly TimeSpan DefaultCameraIdleDelay = TimeSpan.FromSeconds(120);
        public static readonly TimeSpan DefaultCameraLockDelay = TimeSpan.FromSeconds(10);

        //Number of Ptz commands, in sync with PtzCommandType.
        public const int PtzCommandCount = 78;
        public const byte HighestPriority = 1;
        public const byte LowestPriority = 254;
    }
}
