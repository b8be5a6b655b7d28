// Written from its callers in 054 (the PTZ calibration's steps end a running step's label with the delimiter that tells
// the user the step goes on).
namespace Lantedor.Themes
{
    /// <summary>What the client's labels look like.</summary>
    public static class AppearanceManager
    {
        /// <summary>The ellipsis a label of an action still going on ends with.</summary>
        public const string LabelEllipsisDelimiter = "...";
    }
}
