// Written from its callers (039's credential pages, 040's credential filter): a control in which a credential is
// entered or chosen, in the mode its caller sets.
namespace Lantedor.AccessControl.Interfaces.Services
{
    public interface ICredentialEntryControl : System.IDisposable
    {
        CardEntryControlType OperationMode { get; set; }

        // Named by 039 (the card reader tray, the credential enrolment and the visitor search subscribe to it).
        /// <summary>Raised with the credential the control read.</summary>
        event System.EventHandler<CredentialEntryEventArgs> CredentialRetrieved;
    }
}
