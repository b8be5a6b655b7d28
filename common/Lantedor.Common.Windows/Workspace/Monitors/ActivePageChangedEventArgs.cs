// Written from its handler (047's MapHostDlg): the page a monitor shows changed.

namespace Lantedor.Workspace.Monitors
{
    public class ActivePageChangedEventArgs : System.EventArgs
    {
    }
}
