
namespace Lantedor.Synergis.Common.Interfaces.FileChache
{
    public interface IWFFileCache
    {
    }
}
