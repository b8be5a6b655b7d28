// Written from its callers in 054.
namespace Lantedor.Platform.Interfaces.Input
{
    public interface IInputListener
    {
    }
}
