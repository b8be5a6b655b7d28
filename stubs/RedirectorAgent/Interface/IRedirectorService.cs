using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Agent.Interface
{
    public interface IRedirectorService
    {
    }
}
