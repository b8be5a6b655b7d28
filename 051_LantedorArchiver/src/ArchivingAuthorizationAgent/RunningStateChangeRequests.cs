using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    /// <summary>
    /// The running state change request.
    /// </summary>
    [DataContract]
    public class RunningStateChangeRequests : List<RunningStateChangeRequest>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RunningStateChangeRequests"/> class.
        /// </summary>
        public RunningStateChangeRequests()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RunningStateChangeRequests"/> class.
        /// </summary>
        /// <param name="requests">The requests.</param>
        public RunningStateChangeRequests(IEnumerable<RunningStateChangeRequest> requests)
        {
            // A null sequence makes AddRange throw ArgumentNullException. Items are kept in their
            // given order.
            AddRange(requests);
        }

        /// <summary>
        /// Gets or sets the inner list.
        /// Needed for serialization.
        /// </summary>
        /// <value>
        /// The inner list.
        /// </value>
        [DataMember]
        private RunningStateChangeRequest[] InnerList
        {
            // With [DataContract] on the class, items are serialized only through this member. The
            // getter returns a copy, and the setter appends rather than replaces.
            get { return ToArray(); }
            set { AddRange(value); }
        }
    }
}
