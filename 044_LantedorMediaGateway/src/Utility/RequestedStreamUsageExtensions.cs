using Lantedor.Media.Gateway.Controllers.Api;

namespace Lantedor.Media.Gateway.Utility
{
    /// <summary>
    /// The following extensions simplify testing for a group of values in a switch.
    /// We didn't want to do a bitmask, so that we can use the natural enum ordering for switch the default case uniquely.
    /// </summary>
    public static class RequestedStreamUsageExtensions
    {
        public static bool IsPlayback(this RequestedStreamUsage usage)
        {
            // Playback and File count as playback; every other usage returns false.
            return usage == RequestedStreamUsage.Playback || usage == RequestedStreamUsage.File;
        }
    }
    
}
