// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
namespace Lantedor.StreamManagement.Agent
{
    /// <summary>The agent's service as servers from before the redirector service name it; it answers the same way.</summary>
    public class StreamFilterAgent : RedirectorService
    {
    }
}
