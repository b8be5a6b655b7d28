// Written from its callers in 049 (ConfigurationPage's commit).
using System;

namespace Lantedor.Sentinel.DSProxy
{
    /// <summary>Raised by the Directory proxy when the Directory refuses or cannot apply a change.</summary>
    [Serializable]
    public class DirectoryProxyException : Exception
    {
        public DirectoryProxyException(string message)
            : base(message)
        {
        }
    }
}
