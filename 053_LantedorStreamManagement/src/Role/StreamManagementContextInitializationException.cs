#region Imports

using System;

#endregion

namespace Lantedor.StreamManagement.Role
{
    /// <summary>
    /// Exception thrown when the StreamManagementRole context cannot be properly initialized
    /// </summary>
    internal class StreamManagementContextInitializationException : Exception
    {
        private readonly string m_subComponentName;

        public string Component
        {
            get { return m_subComponentName; }
        }

        /// <summary>
        /// Overridden so the text always names the failing sub-component; the base message is
        /// passed as an empty string and never shown.
        /// </summary>
        public override string Message
        {
            get { return string.Format("Could not initialize {0}", m_subComponentName); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="subComponentName">The sub component of StreamManagementRole that failed to initialize</param>
        /// <param name="innerException">The original error</param>
        public StreamManagementContextInitializationException(string subComponentName, Exception innerException)
            : base(string.Empty, innerException)
        {
            // Stored as given; a null name yields "Could not initialize " with nothing after it.
            m_subComponentName = subComponentName;
        }
    }
}
