// Written from its callers in 037 (the Access Manager answers custom requests by their contract).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.AccessManager
{
    /// <summary>A request to the Access Manager role, named by its contract, whose answer is sent back as a response.</summary>
    public class AccessManagerCustomRequest : Action
    {
        public AccessManagerCustomRequest()
        {
            ActionType = ActionType.CustomRequest;
        }

        /// <summary>Which of the role's handlers answers it.</summary>
        public string RequestContract { get; set; }

        public string RequestPayload { get; set; }
    }
}
