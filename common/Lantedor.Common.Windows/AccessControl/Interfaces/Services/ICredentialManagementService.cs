using System;
using System.Collections.Generic;

// Written from its callers (040's credential filter; 039's pages, dialogs and trays; 039's CredentialManagementService
// implements it): the workspace service that registers and creates the credential entry controls and counts the
// pending card requests.
namespace Lantedor.AccessControl.Interfaces.Services
{
    public interface ICredentialManagementService
    {
        /// <summary>A new control of that registered type, or null when the type is not registered.</summary>
        ICredentialEntryControl CreateCardEntryControl(Type type);

        /// <summary>The pending card requests the user may see.</summary>
        int CredentialRequestsCount { get; }

        /// <summary>The registered control types of that entry type (all of them for <see cref="CardEntryControlType.Both"/>).</summary>
        List<Type> EnumerateCardEntryControls(CardEntryControlType entryType);

        /// <summary>The name a control type is shown under.</summary>
        string GetCardEntryControlName(Type type);

        /// <summary>Shows the control in a dialog: the credential it returned, or null when the dialog was cancelled.</summary>
        CredentialEntry GetCredentialFromControl(ICredentialEntryControl control);

        /// <summary>A new card reader control (the automatic credential reader).</summary>
        ICredentialEntryControl GetDefaultCardReaderEntryControl();

        /// <summary>True when the user has, in that partition, the privileges the control type's entry needs.</summary>
        bool HasPrivilege(Type controlType, Guid partitionGuid);
    }
}
