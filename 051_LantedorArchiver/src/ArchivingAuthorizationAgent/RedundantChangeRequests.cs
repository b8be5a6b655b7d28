using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    /// <summary>
    /// The redundant change request.
    /// </summary>
    [DataContract]
    public class RedundantChangeRequests : List<RedundantChangeRequest>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RedundantChangeRequests"/> class.
        /// </summary>
        public RedundantChangeRequests()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedundantChangeRequests"/> class.
        /// </summary>
        /// <param name="requests">The requests.</param>
        public RedundantChangeRequests(IEnumerable<RedundantChangeRequest> requests)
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
        private RedundantChangeRequest[] InnerList
        {
            // With [DataContract] on the class, items are serialized only through this member. The
            // getter returns a copy, and the setter appends to any existing items.
            get { return ToArray(); }
            set { AddRange(value); }
        }
    }
}
