namespace Lantedor.AccessControl.Interfaces.Services
{
    /// <summary>What a credential entry control is set to do (read a credential only, create one, enrol in batch, ...).</summary>
    public enum CardEntryControlType
    {
        CredentialOnly,
        CredentialOnlyFilterOwner,
        Input,
        Both,
        Automatic,
        Batch,
        Continuous,
        Request,
        Add,
        Remove,
        All,
        Credential,
        CardInput,
        Create,
        FullControl,
        Username,
        View,
        WaitingToActivateNewCredentialMode
    }
}
