// Written from its callers in 054.
namespace Lantedor.Platform.Interfaces.Commands
{
    public interface ICommandManagerHandler
    {
    }
}
