using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Associates a media source with the output session that consumes it.
    /// </summary>
    internal class MediaOutputSession
    {
        #region Properties

        /// <summary>
        /// Forwarded from Info, so the session id and the session info can never disagree.
        /// </summary>
        public StringId<SessionId> SessionId => Info.Id;

        /// <summary>
        /// Gets the <see cref="IMediaSource"/>.
        /// </summary>
        public IMediaSource MediaSource { get; }

        /// <summary>
        /// Gets the SessionInfo of this session
        /// </summary>
        public SessionInfo Info { get; }

        /// <summary>
        /// Forwarded from Info, so the writer is whatever the session info was built with and may
        /// be null.
        /// </summary>
        public IStreamWriter Writer => Info.StreamWriter;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="MediaOutputSession" /> class.
        /// </summary>
        public MediaOutputSession(IMediaSource source, SessionInfo info)
        {
            // Both arguments are required; the forwarding properties read Info without a null
            // check.
            Guard.ArgumentNotNull(source, nameof(source));
            Guard.ArgumentNotNull(info, nameof(info));

            MediaSource = source;
            Info = info;
        }

        #endregion
    }
}
