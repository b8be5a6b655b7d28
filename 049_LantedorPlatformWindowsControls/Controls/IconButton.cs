// Written from its callers in 049 (the search dialog's column and paging buttons).
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A button showing an image as its content.</summary>
    public class IconButton : Button
    {
    }
}
