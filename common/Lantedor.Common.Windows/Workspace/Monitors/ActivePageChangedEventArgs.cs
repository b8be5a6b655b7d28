// Written from its handler (047's MapHostDlg): the page a monitor shows changed.
using System;

namespace Lantedor.Workspace.Monitors
{
    public class ActivePageChangedEventArgs : EventArgs
    {
        public ActivePageChangedEventArgs(object oldPage, object newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }

        public object OldPage { get; }

        public object NewPage { get; }
    }
}
