using System;

// Written from its callers (040's credential filter; 039's CredentialManagementService implements it): the
// workspace service that creates the registered credential entry controls.
namespace Lantedor.AccessControl.Interfaces.Services
{
    public interface ICredentialManagementService
    {
        /// <summary>A new control of that registered type, or null when the type is not registered.</summary>
        ICredentialEntryControl CreateCardEntryControl(Type type);
    }
}
