using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.StreamingStatus
{
    public class RedirectorStatusNode
    {
    }
}
