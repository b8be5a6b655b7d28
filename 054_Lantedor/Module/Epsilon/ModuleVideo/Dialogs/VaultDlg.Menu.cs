// The vault's context menu and the items its code-behind names are declared in the window's resources, where the
// markup compiler makes no fields for them: they are read from the resource the XAML names.
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public partial class VaultDlg
    {
        private ContextMenu m_menuAdvanced
        {
            get { return (ContextMenu)VaultItemHolder.Resources["VaultContextMenu"]; }
        }

        private MenuItem m_showPropsButton
        {
            get { return (MenuItem)LogicalTreeHelper.FindLogicalNode(m_menuAdvanced, "m_showPropsButton"); }
        }

        private MenuItem m_menuItemView
        {
            get { return (MenuItem)LogicalTreeHelper.FindLogicalNode(m_menuAdvanced, "m_menuItemView"); }
        }

        private MenuItem m_menuItemSort
        {
            get { return (MenuItem)LogicalTreeHelper.FindLogicalNode(m_menuAdvanced, "m_menuItemSort"); }
        }
    }
}
