// Written from its callers in 039 (the add access-control unit wizard's summary): builds the tree a wizard's creation
// summary page shows, one read-only line a resource (as the add-entity wizards' summary lines, "text: value").
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    public class CreationSummaryBuilder
    {
        private readonly Style m_itemStyle;

        /// <param name="itemStyle">The style of every line (the summary's read-only line style).</param>
        public CreationSummaryBuilder(Style itemStyle)
        {
            m_itemStyle = itemStyle;
        }

        /// <summary>The summary's root line, null until <see cref="BuildRoot"/>.</summary>
        public TreeViewItem Root { get; private set; }

        /// <summary>Starts the summary with its root line, the text of the resource, expanded.</summary>
        public TreeViewItem BuildRoot(int resourceId)
        {
            Root = CreateItem(TLanguage.GetString(resourceId));
            Root.IsExpanded = true;
            return Root;
        }

        /// <summary>Adds a line under the root: the text of the resource.</summary>
        public TreeViewItem BuildChildren(int resourceId)
        {
            return AddChild(TLanguage.GetString(resourceId));
        }

        /// <summary>Adds a line under the root: the text of the resource and the value.</summary>
        public TreeViewItem BuildChildren(int resourceId, string value)
        {
            return AddChild(string.Format("{0}: {1}", TLanguage.GetString(resourceId), value));
        }

        private TreeViewItem AddChild(string text)
        {
            var item = CreateItem(text);
            Root.Items.Add(item);
            return item;
        }

        private TreeViewItem CreateItem(string text)
        {
            return new TreeViewItem { Style = m_itemStyle, Header = text };
        }
    }
}
