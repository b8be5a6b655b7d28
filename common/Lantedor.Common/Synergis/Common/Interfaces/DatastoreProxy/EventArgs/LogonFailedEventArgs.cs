namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    /// <summary>A logon to the directory was refused.</summary>
    public class LogonFailedEventArgs : System.EventArgs
    {
    }
}
