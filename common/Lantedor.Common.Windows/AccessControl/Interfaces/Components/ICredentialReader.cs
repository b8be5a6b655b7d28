using System;
using System.Windows;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Credentials;

namespace Lantedor.AccessControl.Interfaces.Components
{
    /// <summary>A workspace component that reads credentials (a door's reader, a desktop reader) for the entry controls.</summary>
    public interface ICredentialReader
    {
        event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

        bool IsValid { get; }

        CardEntryControlType OperationMode { get; set; }

        int Priority { get; }

        bool ReadOnlyMode { get; set; }

        UIElement CreateView();

        ICredential GetCredential();

        bool SupportsOperationMode(CardEntryControlType operationMode);

        /// <summary>The reader's own id, under which the user's choice of reader is saved.</summary>
        Guid UniqueId { get; }

        /// <summary>True when the reader can be used on this workstation.</summary>
        bool IsAvailable { get; }

        /// <summary>Starts reading: <see cref="CredentialRetrieved"/> is raised for each credential read.</summary>
        void Activate();

        /// <summary>Stops reading.</summary>
        void Deactivate();
    }
}
