// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    public interface IScratchPadCommand
    {
    }
}
