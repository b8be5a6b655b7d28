// Written from its callers in 049 (the search dialog lists its filters in one).
using System.Collections.Generic;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>Shows a list of filters one under the other, in a scrolling panel.</summary>
    public class FiltersContainer : ItemsControl
    {
        private List<FilterBase> m_filters;

        public FiltersContainer()
        {
            ItemsPanel = new ItemsPanelTemplate(new System.Windows.FrameworkElementFactory(typeof(StackPanel)));
            ScrollViewer.SetVerticalScrollBarVisibility(this, ScrollBarVisibility.Auto);
        }

        /// <summary>The filters shown; null shows none.</summary>
        public List<FilterBase> Filters
        {
            get { return m_filters; }
            set
            {
                m_filters = value;
                ItemsSource = value;
            }
        }
    }
}
