// Written from its caller in 039 (the door credential reader builds the card read from its XML).
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>Access denied at an access point because the PIN typed after the card was wrong; the card read as its XML.</summary>
    public class AccessPointDeniedByInvalidPINEvent : AccessEvent
    {
        public string XmlCredential { get; set; }
    }
}
