// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Notifications
{
    public class EventSourceInformation
    {
    }
}
