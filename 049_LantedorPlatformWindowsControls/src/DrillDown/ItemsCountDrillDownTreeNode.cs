#region

using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

#endregion

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    #region

    // ReSharper disable InconsistentNaming
    // ReSharper disable PublicConstructorInAbstractClass
    // ReSharper disable UnusedMember.Global

    #endregion

    /// <summary>
    /// Tree node for items count.
    /// </summary>
    public class ItemsCountDrillDownTreeNode : DrillDownTreeNode
    {
        #region Static constructors

        /// <summary>
        /// Initializes static members of the <see cref="ItemsCountDrillDownTreeNode"/> class.
        /// </summary>
        static ItemsCountDrillDownTreeNode()
        {
            // Reuses the application's TreeViewItem style for this type; if no such style is
            // registered, the node keeps the default look.
            var defaultStyle = Application.Current.Resources[typeof(TreeViewItem)] as Style;

            if (defaultStyle != null)
            {
                // Guarded so that a style already registered under this type key is left as it is
                // rather than causing a duplicate-key failure.
                if (!Application.Current.Resources.Contains(typeof(ItemsCountDrillDownTreeNode)))
                {
                    Style containerStyle = new Style(typeof(ItemsCountDrillDownTreeNode), defaultStyle);
                    Application.Current.Resources.Add(typeof(ItemsCountDrillDownTreeNode), containerStyle);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemsCountDrillDownTreeNode" /> class.
        /// </summary>
        /// <param name="numberOfItems">The number of items.</param>
        public ItemsCountDrillDownTreeNode(int numberOfItems)
            : base(false)
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Message_249);
            // The localized format string must hold a {0} placeholder for the count; extra
            // placeholders would throw a FormatException.
            Text = string.Format(TLanguage.GetString(8141), numberOfItems);
        }

        #endregion
    }

    // ReSharper restore InconsistentNaming
}
