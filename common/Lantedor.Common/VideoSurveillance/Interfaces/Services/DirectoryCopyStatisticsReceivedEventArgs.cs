// Written from its callers in 054 (the export dialog shows how far the copy of the portable player has gone).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>How far the copy of a directory has gone.</summary>
    public class DirectoryCopyStatisticsReceivedEventArgs : EventArgs
    {
        public DirectoryCopyStatisticsReceivedEventArgs(double copyPercentComplete)
        {
            CopyPercentComplete = copyPercentComplete;
        }

        /// <summary>The part copied, from 0 to 100.</summary>
        public double CopyPercentComplete { get; }
    }
}
