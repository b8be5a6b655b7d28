// Written from its callers in 039 and 054 (the text dialog adds a value, edits one, or lets one be edited and copied).
namespace Lantedor.Platform.Windows.Controls.Dialogs
{
    public enum DialogMode
    {
        Add,
        Edit,
        Editable,
    }
}
