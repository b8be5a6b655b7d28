// Written from its caller in 039 (the door credential reader): access denied because the cardholder is inactive.
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>Access denied at an access point to a credential whose cardholder is inactive.</summary>
    public class AccessPointCardholderInactiveEvent : AccessEvent
    {
    }
}
