// Written from its callers (039's credential pages and dialogs, 040's credential filter): what a card entry control
// is used for, as its callers name the modes.
namespace Lantedor.AccessControl.Interfaces.Services
{
    public enum CardEntryControlType
    {
        Add,
        All,
        Automatic,
        Batch,
        Both,
        CardInput,
        Continuous,
        Create,
        Credential,
        CredentialOnly,
        CredentialOnlyFilterOwner,
        FullControl,
        Input,
        Remove,
        Request,
        Select,
        Username,
        View,
        WaitingToActivateNewCredentialMode,
    }
}
