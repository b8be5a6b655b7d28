// Written from its caller in 039 (the door credential reader): access denied for the status of a known credential
// (unassigned, disabled, expired, or its cardholder disabled).
using System;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>Access denied at an access point for the status of the credential entity it names.</summary>
    public class AccessPointCredentialStatusEvent : AccessEvent
    {
        public Guid CredentialGuid { get; set; }
    }
}
