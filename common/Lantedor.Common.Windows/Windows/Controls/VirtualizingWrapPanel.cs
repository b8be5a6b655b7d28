// Written from its subclass in 054 (the vault's snapshot panel): a virtualizing panel whose cleanup of the items
// out of view subclasses take part in. This panel realizes every item and lays them out in rows that wrap; it
// scrolls none itself, so every item counts as in view, and the cleanup runs TimerDelay milliseconds after a layout.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Lantedor.Windows.Controls
{
    public abstract class VirtualizingWrapPanel : VirtualizingPanel
    {
        private DispatcherTimer m_cleanupTimer;

        /// <summary>Gets or sets the milliseconds between a layout and the cleanup of the items out of view.</summary>
        protected int TimerDelay { get; set; }

        /// <summary>Removes the containers of the items out of view.</summary>
        protected virtual void PerformCleanup()
        {
        }

        /// <summary>The indexes of the first and last items in view (every item: the panel scrolls none).</summary>
        protected void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            var owner = ItemsControl.GetItemsOwner(this);
            firstVisibleItemIndex = 0;
            lastVisibleItemIndex = (owner != null ? owner.Items.Count : InternalChildren.Count) - 1;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var owner = ItemsControl.GetItemsOwner(this);
            var children = InternalChildren;
            if (owner != null)
            {
                var generator = ItemContainerGenerator;
                using (generator.StartAt(generator.GeneratorPositionFromIndex(0), GeneratorDirection.Forward, true))
                {
                    for (int i = 0; i < owner.Items.Count; i++)
                    {
                        bool isNew;
                        var child = (UIElement)generator.GenerateNext(out isNew);
                        if (isNew)
                        {
                            if (i >= children.Count)
                                AddInternalChild(child);
                            else
                                InsertInternalChild(i, child);
                            generator.PrepareItemContainer(child);
                        }
                    }
                }
            }

            double width = 0, height = 0, rowWidth = 0, rowHeight = 0;
            foreach (UIElement child in children)
            {
                child.Measure(availableSize);
                if (rowWidth + child.DesiredSize.Width > availableSize.Width && rowWidth > 0)
                {
                    width = Math.Max(width, rowWidth);
                    height += rowHeight;
                    rowWidth = rowHeight = 0;
                }
                rowWidth += child.DesiredSize.Width;
                rowHeight = Math.Max(rowHeight, child.DesiredSize.Height);
            }

            ScheduleCleanup();
            return new Size(Math.Max(width, rowWidth), height + rowHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0, y = 0, rowHeight = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (x + child.DesiredSize.Width > finalSize.Width && x > 0)
                {
                    x = 0;
                    y += rowHeight;
                    rowHeight = 0;
                }
                child.Arrange(new Rect(new Point(x, y), child.DesiredSize));
                x += child.DesiredSize.Width;
                rowHeight = Math.Max(rowHeight, child.DesiredSize.Height);
            }
            return finalSize;
        }

        private void ScheduleCleanup()
        {
            if (m_cleanupTimer == null)
            {
                m_cleanupTimer = new DispatcherTimer();
                m_cleanupTimer.Tick += (s, e) =>
                {
                    m_cleanupTimer.Stop();
                    PerformCleanup();
                };
            }
            m_cleanupTimer.Stop();
            m_cleanupTimer.Interval = TimeSpan.FromMilliseconds(TimerDelay);
            m_cleanupTimer.Start();
        }
    }
}
