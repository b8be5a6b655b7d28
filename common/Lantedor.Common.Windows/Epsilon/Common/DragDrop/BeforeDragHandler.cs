// Written from its callers in 054 (the vault's list): what a drag starting from a list carries.
namespace Lantedor.Epsilon.Common.DragDrop
{
    /// <summary>The data the drag of the source (the items dragged) carries; null or cancel for no drag.</summary>
    public delegate object BeforeDragHandler(object source, out bool cancel);
}
