/*
 * Carries, to handlers of a certificate change, the certificate before and after it; both are set
 * by the constructor and can't be set from outside the class.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.ServiceModel.Publishing
{
    public class CertificateChangedEventArgs : EventArgs
    {
        public CertificateChangedEventArgs(X509Certificate2 previous, X509Certificate2 current)
        {
            Previous = previous;
            Current = current;
        }

        public X509Certificate2 Previous { get; private set; }
        public X509Certificate2 Current { get; private set; }
    }
}
