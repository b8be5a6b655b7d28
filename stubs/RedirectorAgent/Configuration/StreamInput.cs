using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Agent.Configuration
{
    public class StreamInput
    {
    }
}
