using System;
using System.Windows.Controls;

namespace Lantedor.AccessControl.Windows.Controls.Credentials.StatusExpiration
{
    /// <summary>
    /// The status and validity period of a cardholder or credential (its access status, activation and expiration)
    /// as the user edits them; raises <see cref="ValueChanged"/> when one changes.
    /// </summary>
    public class StatusExpirationControl : UserControl, IDisposable
    {
        public event EventHandler ValueChanged;

        public void Dispose()
        {
            ValueChanged = null;
        }
    }
}
