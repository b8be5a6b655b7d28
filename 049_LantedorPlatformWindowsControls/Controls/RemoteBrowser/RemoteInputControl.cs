// Written from its callers in 054 (the restore wizard's backup folder): a path on a server, typed or browsed.
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    public class RemoteInputControl : Control
    {
    }
}
