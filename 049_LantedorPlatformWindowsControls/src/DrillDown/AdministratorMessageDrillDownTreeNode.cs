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
    /// Tree node for Administrator message.
    /// </summary>
    public class AdministratorMessageDrillDownTreeNode : DrillDownTreeNode
    {
        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="AdministratorMessageDrillDownTreeNode"/> class.
        /// </summary>
        static AdministratorMessageDrillDownTreeNode()
        {
            // Registers, once per application, an implicit style for this node type based on the
            // TreeViewItem style, so that the node looks like a normal tree item. This needs
            // Application.Current to exist before the type is first used.
            var defaultStyle = Application.Current.Resources[typeof(TreeViewItem)] as Style;

            if (defaultStyle != null)
            {
                // The Contains check stops Add from throwing if the key is already there.
                if (!Application.Current.Resources.Contains(typeof(AdministratorMessageDrillDownTreeNode)))
                {
                    Style containerStyle = new Style(typeof(AdministratorMessageDrillDownTreeNode), defaultStyle);
                    Application.Current.Resources.Add(typeof(AdministratorMessageDrillDownTreeNode), containerStyle);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdministratorMessageDrillDownTreeNode"/> class.
        /// </summary>
        public AdministratorMessageDrillDownTreeNode()
            : base(false)
        {
            // Shows a fixed message icon and a text from the language table, and takes no input.
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Message_249);
            Text = TLanguage.GetString(10941);
        }

        #endregion
    }

    // ReSharper restore InconsistentNaming
}
