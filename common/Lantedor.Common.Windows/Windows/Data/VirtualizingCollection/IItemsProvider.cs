// Written from its callers in 054.
namespace Lantedor.Windows.Data.VirtualizingCollection
{
    public interface IItemsProvider<T>
    {
    }
}
