// Written from its callers in 054 (the export copies the portable player beside the exported files and reports it).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>The copy of a directory (the portable player) has completed.</summary>
    public class DirectoryCopyCompletedEventArgs : EventArgs
    {
    }
}
