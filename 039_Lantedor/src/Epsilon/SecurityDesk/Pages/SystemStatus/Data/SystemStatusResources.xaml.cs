using Lantedor.Themes;
using Lantedor.Synergis.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data
{
    /// <summary>
    /// Interaction logic for SystemStatusResources.xaml
    /// </summary>
    public partial class SystemStatusResources : SharedResourceDictionary
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SystemStatusResources()
        {
        }
    }
}
