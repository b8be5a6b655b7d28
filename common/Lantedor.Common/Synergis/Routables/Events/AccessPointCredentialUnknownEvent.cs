// Written from its caller in 039 (the door credential reader builds the credential read from its XML).
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>Access denied at an access point to a credential no entity holds; the credential read as its XML.</summary>
    public class AccessPointCredentialUnknownEvent : AccessEvent
    {
        public string XmlCredential { get; set; }
    }
}
