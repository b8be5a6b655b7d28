/*
 * A wrap panel for snapshot thumbnails whose cleanup pass removes every realized container outside
 * the visible item range. Before a container is removed from the generator and from the panel's
 * children, any VaultItemCtl found inside it is disposed.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public sealed class SnapshotsVirtualizingWrapPanel : VirtualizingWrapPanel
    {
        public SnapshotsVirtualizingWrapPanel()
        {
            TimerDelay = 1000;
        }

        protected override void PerformCleanup()
        {
            int firstVisibleItemIndex;
            int lastVisibleItemIndex;
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

            UIElementCollection collection = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;
            // Walks backwards so that removing child i does not shift the indices of children
            // still to be checked; child index i maps to generator position (i, 0).
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                var containerPosition = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(containerPosition);
                if (itemIndex < firstVisibleItemIndex ||
                    itemIndex > lastVisibleItemIndex)
                {
                    // Only a ContentControl container is searched for a VaultItemCtl to dispose;
                    // other containers are removed without disposal.
                    if (collection[i] is ContentControl contentControl)
                    {
                        var child = contentControl.FindFirstVisualChildOfType<VaultItemCtl>();
                        if (child != null)
                        {
                            child.Dispose();
                        }
                    }
                    // Both the generator's container and the visual child at the same index are
                    // dropped, one item each.
                    generator.Remove(containerPosition, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }
    }
}
