/*
 * Three states for a video status entry, numbered from zero.
 */
namespace Lantedor.Epsilon.ModuleVideo.Video
{
    public enum VideoStatusState
    {
        InProgress = 0,
        Done = 1,
        Previous = 2,
    }
}
