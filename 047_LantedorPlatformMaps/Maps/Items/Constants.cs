// Written from its caller (MapItem): the timings of the map items' animations.
namespace Lantedor.Platform.Maps.Items
{
    public static class Constants
    {
        public const int DefaultAnimationDurationInMilliseconds = 300;

        /// <summary>Frames per second of the fade animations.</summary>
        public const int DefaultAnimationFrameRate = 30;
    }
}
