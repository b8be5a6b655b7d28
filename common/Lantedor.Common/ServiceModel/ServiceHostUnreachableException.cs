using System;

namespace Lantedor.ServiceModel
{
    /// <summary>The service host addressed cannot be reached.</summary>
    public class ServiceHostUnreachableException : Exception
    {
        public ServiceHostUnreachableException(string hostUri)
            : base("The service host " + hostUri + " cannot be reached.")
        {
        }
    }
}
