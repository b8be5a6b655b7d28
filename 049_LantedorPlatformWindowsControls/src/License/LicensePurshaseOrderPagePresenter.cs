/*
 * Presents a license's purchase order as an XslPage. UpdateLicense passes the content and view
 * strings through SecurityElement Text and builds a new XslPage from what Text returns. WebContent
 * exposes that page for binding. Any exception during the update, including one from a null
 * licenseInfo, is caught, and WebContent keeps its previous value, which is null before the first
 * successful update.
 */
using System.Security;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.License
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicensePurshaseOrderPagePresenter : LicensePagePresenter
    {
        public static readonly DependencyProperty WebContentProperty =
            DependencyProperty.Register(
                "WebContent",
                typeof(XslPage),
                typeof(LicensePurshaseOrderPagePresenter),
                new UIPropertyMetadata(null));

        public XslPage WebContent
        {
            get { return (XslPage)GetValue(WebContentProperty); }
            set { SetValue(WebContentProperty, value); }
        }

        public LicensePurshaseOrderPagePresenter()
        {
            Name = TLanguage.GetString(4632); // Purchase Order
        }

        public override void UpdateLicense(TLicenseInfo licenseInfo)
        {
            try
            {
                // The XslPage receives the strings as read back through the Text getters, not the
                // raw license fields.
                SecurityElement xmlDOMContent = new SecurityElement("", "");
                xmlDOMContent.Text = licenseInfo.szPurchaseOrderContent;

                SecurityElement xmlDOMView = new SecurityElement("", "");
                xmlDOMView.Text = licenseInfo.szPurchaseOrderView;

                WebContent = new XslPage(xmlDOMContent.Text, xmlDOMView.Text);
            }
            catch
            {
                // Use current client platform license information.
            }
        }
    }
}
