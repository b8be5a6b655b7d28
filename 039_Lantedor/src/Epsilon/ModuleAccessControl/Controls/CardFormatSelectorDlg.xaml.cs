/*
 * A custom window that hosts a card format selector and exposes it through Selector, so callers
 * can fill it and read its credential. The OK button sets a true dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Windows.Controls.CustomWindow;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Common.Interfaces.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    /// <summary>
    /// Interaction logic for CardFormatSelectorDlg.xaml
    /// </summary>
    public partial class CardFormatSelectorDlg : CustomWindow
    {
        public CardFormatSelector Selector
        {
            get
            {
                return m_cardFormatSelector;
            }
        }

        /// <summary>
        /// Initializes a new instance of the CardFormatSelectorDlg class.
        /// </summary>
        public CardFormatSelectorDlg()
        {
            InitializeComponent();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, this closes the window and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
