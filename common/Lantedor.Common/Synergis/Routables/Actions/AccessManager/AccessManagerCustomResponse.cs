// Written from its callers in 037 (the Access Manager answers custom requests by their contract).
namespace Lantedor.Synergis.Routables.Actions.AccessManager
{
    /// <summary>The Access Manager role's answer to a custom request, sent on the Directory's event bus.</summary>
    public class AccessManagerCustomResponse : Action
    {
        public AccessManagerCustomResponse(AccessManagerCustomRequest request, string responsePayload)
        {
            Request = request;
            ResponsePayload = responsePayload;
        }

        public AccessManagerCustomRequest Request { get; }

        public string ResponsePayload { get; }
    }
}
