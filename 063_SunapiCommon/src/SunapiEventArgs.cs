using System;
using UnitDriverCommon;

namespace SunapiCommon
{
    /// <summary>
    /// Defines a Sunapi event that can be triggered
    /// </summary>
    public class SunapiEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the event that was triggered
        /// </summary>
        public OnEvent Event { get; set; }

        /// <summary>
        /// Gets or sets the exception that might have been thrown
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the GUID of the associated unit
        /// </summary>
        public System.Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the last expiry time
        /// </summary>
        public DateTime ExpiryTime { get; set; }
    }
}
