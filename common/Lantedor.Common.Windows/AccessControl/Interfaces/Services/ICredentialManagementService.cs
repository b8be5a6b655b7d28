using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Interfaces.Services
{
    /// <summary>
    /// The workspace service that knows the credential entry controls (readers, manual entry, print and enrol): which
    /// exist for an operation, their names, the default reader, and the credential requests waiting.
    /// </summary>
    public interface ICredentialManagementService
    {
        int CredentialRequestsCount { get; }

        ICredentialEntryControl CreateCardEntryControl(Type type);

        List<Type> EnumerateCardEntryControls(CardEntryControlType entryType);

        string GetCardEntryControlName(Type type);

        CredentialEntry GetCredentialFromControl(ICredentialEntryControl control);

        ICredentialEntryControl GetDefaultCardReaderEntryControl();

        bool HasPrivilege(Type controlType, Guid partitionGuid);

        void RegisterEntryControl(Type typeOfControl);

        void UnregisterEntryControl(Type typeOfControl);
    }
}
