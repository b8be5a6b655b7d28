// Written from its caller in 054 (the temporary video permission dialog shows a chosen certificate's details).
using System.Windows;
using Lantedor.VideoSurveillance.Module.Granting;

namespace Lantedor.Platform.Windows.Data.Certificates
{
    public static class CertificateContainer
    {
        /// <summary>Shows the certificate's details (subject, issuer, validity, thumbprint) over the owner window.</summary>
        public static void ShowCertificateDetails(CertificateItem item, Window owner)
        {
            MessageBox.Show(owner, item.Certificate.ToString(true), item.Certificate.Subject);
        }
    }
}
