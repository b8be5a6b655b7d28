/*
 * Thrown when the media router server certificate is absent while building a security source.
 */
using System;

namespace Lantedor.StreamManagement.Security
{
    public class SecurityValidationDuringLogOffException : ApplicationException
    {
        public SecurityValidationDuringLogOffException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
