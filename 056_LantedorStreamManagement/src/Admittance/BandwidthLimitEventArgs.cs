using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Bandwidth limit file event args.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class BandwidthLimitEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public StreamingMode Mode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [over bandwidth limit].
        /// </summary>
        /// <value>
        /// <c>true</c> if [over bandwidth limit]; otherwise, <c>false</c>.
        /// </value>
        public bool OverLimit { get; set; }
    }
}
