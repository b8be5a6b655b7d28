using System.Collections.Generic;

namespace Lantedor.Platform.Security.Authorization
{
    /// <summary>How a validator checks tokens: the audiences it accepts (when it checks them) and the handlers tried first.</summary>
    public class SecurityTokenHandlerConfigBuilder
    {
        public SecurityTokenHandlerConfigBuilder()
        {
            AllowedAudiences = new List<string>();
            TokenHandlers = new List<SecurityTokenHandler>();
            ValidateAudience = true;
        }

        public List<string> AllowedAudiences { get; private set; }

        public List<SecurityTokenHandler> TokenHandlers { get; private set; }

        public bool ValidateAudience { get; set; }
    }
}
