using System;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;

namespace Lantedor.AccessControl.Interfaces.Services
{
    /// <summary>A control that reads or takes a credential (a reader, a manual entry, print and enrol) and hands it on.</summary>
    public interface ICredentialEntryControl : IDisposable
    {
        event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

        int BatchCreationMaximum { get; set; }

        ICardholderModel Cardholder { get; set; }

        bool IsBatchEntryEnabled { get; set; }

        bool IsValid { get; }

        CardEntryControlType OperationMode { get; set; }

        bool ReadOnlyMode { get; set; }

        CredentialEntry GetCredential();

        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);

        void LoadUserSettings();

        void SaveUserSettings();
    }
}
