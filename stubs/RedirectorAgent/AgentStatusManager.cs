using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Agent
{
    public static class AgentStatusManager
    {
    }
}
