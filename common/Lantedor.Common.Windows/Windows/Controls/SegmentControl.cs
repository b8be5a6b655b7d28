using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>Segments the user switches between (a tab control shown as a row of segments).</summary>
    public class SegmentControl : TabControl
    {
    }
}
