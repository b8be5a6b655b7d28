using Lantedor.Net.Streaming.Sdp;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.VideoSurveillance.Common;
using System;

namespace Lantedor.StreamManagement.Role.EventArgs
{
    /// <summary>
    /// Contains useful information about the source data provider
    /// </summary>
    public class StreamAnnouncementEventArgs : System.EventArgs
    {
        #region Fields

        /// <summary>
        /// Stream owner information
        /// </summary>
        public StreamOwnerInfo OwnerInfo { get; private set; }

        /// <summary>
        /// Stream properties description
        /// </summary>
        public SessionDescriptor Sdp { get; private set; }

        /// <summary>
        /// The context of the request.
        /// </summary>
        public IMediaRouterRequestContext Context { get; private set; }

        /// <summary>
        /// The corresponding stream owner.
        /// </summary>
        public StreamOwner StreamOwner { get; private set; }

        /// <summary>
        /// The Owner's security token.
        /// </summary>
        public string SecurityToken { get; private set; }

        /// <summary>
        /// Value indicating whether the event has been handled by all subscribers.
        /// </summary>
        public bool Handled { get; set; }

        #endregion Fields

        /// <summary>
        /// Create event arguments with the announced stream information
        /// </summary>
        /// <param name="streamOwner">Stream owner.</param>
        /// <param name="ownerInfo">Stream information</param>
        /// <param name="sdp">Stream properties description</param>
        /// <param name="securityToken">Security token used for access control management.</param>
        /// <param name="context">The request context.</param>
        public StreamAnnouncementEventArgs(StreamOwner streamOwner, StreamOwnerInfo ownerInfo, SessionDescriptor sdp, string securityToken, IMediaRouterRequestContext context) :
            base()
        {
            // Holds both the StreamOwner object and its StreamOwnerInfo, and both are stored as
            // passed in.
            StreamOwner = streamOwner;
            OwnerInfo = ownerInfo;
            Sdp = sdp;
            // The token is stored as given; it is not checked or parsed here.
            SecurityToken = securityToken;
            // Context is the request that carried the announcement, kept so subscribers can read
            // it.
            Context = context;
        }
    }
}
