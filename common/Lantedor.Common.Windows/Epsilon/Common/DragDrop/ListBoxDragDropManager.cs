// Written from its callers in 054.
namespace Lantedor.Epsilon.Common.DragDrop
{
    public class ListBoxDragDropManager<T>
    {
    }
}
