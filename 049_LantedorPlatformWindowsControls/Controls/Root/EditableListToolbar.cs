// Written from its callers in 054 (the video permission dialog's certificates): the add and remove buttons under
// an editable list.
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    public class EditableListToolbar : ToolBar
    {
    }
}
