
namespace Lantedor.AccessControl.UnitManagement.UnitConnection
{
    public class ConnectionInProgressUpdate
    {
    }
}
