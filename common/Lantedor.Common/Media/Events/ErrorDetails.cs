// Written from its callers in 054.
namespace Lantedor.Media.Events
{
    public class ErrorDetails
    {
    }
}
