using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Agent
{
    public class RedirectorService
    {
    }
}
