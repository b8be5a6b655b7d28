using System.Collections.Generic;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>A redirector in a chain, with the redirectors that read from its outputs.</summary>
    public class RedirectorStatusNode
    {
        public RedirectorStatusNode(RedirectorStatus status)
        {
            Status = status;
            Children = new List<RedirectorStatusNode>();
        }

        public RedirectorStatus Status { get; private set; }

        public List<RedirectorStatusNode> Children { get; private set; }
    }
}
