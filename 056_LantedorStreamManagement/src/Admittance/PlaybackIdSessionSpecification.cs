using Lantedor.SpecificationPattern;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Matches a session whose playback token's string form equals the given id.
    /// </summary>
    public class PlaybackIdSessionSpecification : CompositeSpecification<Session>
    {
        #region members
        /// <summary>
        /// The playback session id
        /// </summary>
        protected readonly string PlaybackSessionId;

        #endregion protected members

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackIdSessionSpecification"/> class.
        /// </summary>
        /// <param name="playbackSessionId">The playback session identifier.</param>
        public PlaybackIdSessionSpecification(string playbackSessionId)
        {
            // A null id becomes empty, and sessions without a token compare null against it, so a
            // null or empty id matches only sessions whose token string is itself empty.
            PlaybackSessionId = playbackSessionId ?? "";
        }

        /// <summary>
        /// A satifying specification
        /// </summary>
        /// <param name="candidate">Candidate to validate</param>
        /// <returns><c>True</c> if the candidate is satifying the current specification; <c>False</c> otherwise</returns>
        public override bool IsSatisfiedBy(Session candidate)
        {
            return (candidate.PlaybackSessionId?.ToString() == PlaybackSessionId);
        }
    }
}
