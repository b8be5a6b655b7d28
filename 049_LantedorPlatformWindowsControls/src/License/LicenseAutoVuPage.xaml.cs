namespace Lantedor.Platform.Windows.Controls.License
{
    using System.Windows.Controls;
    using Sentinel.Common.Interfaces.License;


    /// <summary>
    /// View for the License module page. This view normally should not be used as standalone.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class LicenseAutoVuPage
    {
        public LicenseAutoVuPage()
        {
            // The presenter is assigned before the XAML is loaded, so it already exists while the
            // components initialize.
            Presenter = new LicenseAutoVuPagePresenter();
            InitializeComponent();
        }
    }
}
