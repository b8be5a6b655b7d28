/*
 * Code-behind for the elevator advanced configuration page; the constructor only loads the
 * XAML-defined content.
 */
#pragma warning disable 1591

using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    ///     Interaction logic for ElevatorAdvancedPage.xaml
    /// </summary>
    public partial class ElevatorAdvancedPage
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Default constructor
        /// </summary>
        public ElevatorAdvancedPage()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
