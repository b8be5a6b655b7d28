// Written from its callers (the credential service registers it as an entry control): the control in which a
// keypad PIN credential is typed. Its XAML was not shipped; this is its plainest working form, in code: one text box,
// whose text is the credential once Enter is pressed.
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Credentials;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    [CredentialEntryControl((int)CommunStringID.CommunPinCode, CardEntryControlType.Add)]
    public class CardPinEntry : TextCredentialEntry
    {
        protected override ICredential CreateCredential(string text)
        {
            return new TKeypad(text);
        }
    }
}
