// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Agent.Configuration
{
    /// <summary>The inputs of one output, the first preferred.</summary>
    public class StreamInputList : List<StreamInput>
    {
    }
}
