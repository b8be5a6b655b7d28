/*
 * Code-behind for the purchase order page. The constructor creates a
 * LicensePurshaseOrderPagePresenter and stores it in the Presenter dependency property before
 * InitializeComponent, so markup bindings resolve against it from the start.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.License
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicensePurchaseOrderPage : UserControl
    {
        public LicensePurshaseOrderPagePresenter Presenter
        {
            get { return (LicensePurshaseOrderPagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(LicensePurshaseOrderPagePresenter), typeof(LicensePurchaseOrderPage));

        public LicensePurchaseOrderPage()
        {
            Presenter = new LicensePurshaseOrderPagePresenter();
            InitializeComponent();
        }
    }
}
