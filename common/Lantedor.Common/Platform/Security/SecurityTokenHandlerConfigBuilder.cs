using System.Collections.Generic;

namespace Lantedor.Platform.Security
{
    /// <summary>What a token validator accepts: the audiences, and the handlers tried on each token, in order.</summary>
    public class SecurityTokenHandlerConfigBuilder
    {
        public List<string> AllowedAudiences { get; } = new List<string>();

        public List<object> TokenHandlers { get; } = new List<object>();
    }
}
