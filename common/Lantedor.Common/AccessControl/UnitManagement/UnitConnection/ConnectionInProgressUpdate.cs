namespace Lantedor.AccessControl.UnitManagement.UnitConnection
{
    /// <summary>News of a unit's connection in progress, told to the clients that follow it.</summary>
    public abstract class ConnectionInProgressUpdate
    {
    }
}
