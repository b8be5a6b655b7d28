// Written from its callers (039's credential pages, dialogs, tray and credential service, 040's credential filter): a
// control in which a credential is entered or chosen, in the mode its caller sets. In the WPF library, as its
// initialization takes the client's workspace.
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;

namespace Lantedor.AccessControl.Interfaces.Services
{
    public interface ICredentialEntryControl : System.IDisposable
    {
        CardEntryControlType OperationMode { get; set; }

        // Named by 039 (the card reader tray, the credential enrolment and the visitor search subscribe to it).
        /// <summary>Raised with the credential the control read.</summary>
        event System.EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

        /// <summary>True when the control only shows the credential it reads (the trays, the return and temporary card dialogs).</summary>
        bool ReadOnlyMode { get; set; }

        /// <summary>True when the control enters several credentials at once (the enrolment page, the assign card dialog).</summary>
        bool IsBatchEntryEnabled { get; set; }

        /// <summary>The most credentials one batch enters.</summary>
        int BatchCreationMaximum { get; set; }

        /// <summary>The cardholder the credentials are entered for.</summary>
        ICardholderModel Cardholder { get; set; }

        /// <summary>Hands the control the workspace; called once, before the operation mode is set.</summary>
        void Initialize(IWorkspace workspace);

        /// <summary>Reads the control's choices the user saved last time.</summary>
        void LoadUserSettings();

        /// <summary>Saves the control's choices for the next time.</summary>
        void SaveUserSettings();
    }
}
