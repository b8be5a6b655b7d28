// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
using Lantedor.StreamManagement.StreamingStatus;

namespace Lantedor.StreamManagement.Agent
{
    public static class AgentStatusManager
    {
        /// <summary>The status as indented XML, for a reader.</summary>
        public static string GetAgentStatusReadableXml(AgentStatus status)
        {
            return System.Xml.Linq.XElement.Parse(status.ToString()).ToString();
        }
    }
}
