using System;
using Lantedor.AccessControl.Windows.Controls.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator
{
    /// <summary>Raised by the cardholder creator's presenter with the cardholder model it now edits.</summary>
    public class CardholderModelEventArgs : EventArgs
    {
        public CardholderModelEventArgs(CardholderModel newValue)
        {
            NewCardholderEntity = newValue;
        }

        public CardholderModel NewCardholderEntity { get; private set; }
    }
}
