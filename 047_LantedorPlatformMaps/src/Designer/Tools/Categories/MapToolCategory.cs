/*
 * An abstract titled container for map tools. XAML content goes into Tools, and each add or remove
 * on that collection is routed to the OnToolAdded and OnToolRemoved hooks. Dispose stops that
 * routing and disposes every tool still in the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Markup;
using Lantedor.Platform.Maps.Designer;

namespace Lantedor.Platform.Maps.Designer.Tools.Categories
{
    [ContentProperty("Tools")]
    public abstract class MapToolCategory : Control, IDisposable
    {
        public abstract string Title { get; }

        private readonly ObservableCollection<MapTool> m_tools = new ObservableCollection<MapTool>();

        public ObservableCollection<MapTool> Tools => m_tools;

        protected MapToolCategory()
        {
            m_tools.CollectionChanged += OnToolsCollectionChanged;
        }

        protected virtual void OnToolAdded(MapTool tool)
        {
        }

        protected virtual void OnToolRemoved(MapTool tool)
        {
        }

        /// <summary>
        /// A Replace carries both lists, so the new tool is reported added before the old one is
        /// reported removed. A Reset from Clear carries neither list, so clearing calls no hook.
        /// </summary>
        private void OnToolsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (MapTool newTool in e.NewItems)
                {
                    OnToolAdded(newTool);
                }
            }

            if (e.OldItems != null)
            {
                foreach (MapTool oldTool in e.OldItems)
                {
                    OnToolRemoved(oldTool);
                }
            }
        }

        public void Dispose()
        {
            m_tools.CollectionChanged -= OnToolsCollectionChanged;
            foreach (MapTool tool in m_tools)
            {
                tool.Dispose();
            }
        }
    }
}
