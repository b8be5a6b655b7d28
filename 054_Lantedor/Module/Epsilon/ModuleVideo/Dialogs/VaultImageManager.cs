// Written from its callers in 054.
namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public class VaultImageManager
    {
    }
}
