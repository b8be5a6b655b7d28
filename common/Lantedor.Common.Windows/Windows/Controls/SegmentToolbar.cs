namespace Lantedor.Windows.Controls
{
    /// <summary>A window's row of segments, each showing its page when selected.</summary>
    public class SegmentToolbar : SegmentControl
    {
    }
}
