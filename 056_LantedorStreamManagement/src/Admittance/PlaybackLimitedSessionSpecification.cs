using System.Collections.Generic;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Specification for Playback
    /// </summary>
    /// <seealso cref="Lantedor.StreamManagement.Admittance.LimitedSessionSpecification" />
    public class PlaybackLimitedSessionSpecification : LimitedSessionSpecification
    {
        private readonly HashSet<PlaybackInstanceToken> m_playbackTokens;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackLimitedSessionSpecification" /> class.
        /// </summary>
        /// <param name="maximumSession">The maximum session.</param>
        /// <param name="streamingMode">The streaming mode.</param>
        public PlaybackLimitedSessionSpecification(int maximumSession, StreamingMode streamingMode) : base(maximumSession, streamingMode)
        {
            m_playbackTokens = new HashSet<PlaybackInstanceToken>();
        }

        /// <summary>
        /// A satifying specification
        /// </summary>
        /// <param name="candidate">Candidate to validate</param>
        /// <returns><c>True</c> if the candidate is satifying the current specification; <c>False</c> otherwise</returns>
        public override bool IsSatisfiedBy(Session candidate)
        {
            if (!IsSpecificSession(candidate))
                return true; // no test

            // Verifying if it's a new play request.
            // Play requests are used to trigger a new bit rate measurement.
            if (!candidate.PlayRequested)
                return true; // no test.

            if (candidate.Args.Message.Header.GetHeaderField("X-PlaybackSessionIdentifier") is RtspHeaderPlaybackSessionIdentifier headerIdentifier)
            {
                var token = PlaybackInstanceToken.Deserialize(((RtspHeaderField)headerIdentifier).Value);
                if (token != null)
                {
                    // The Unlimited token bypasses counting entirely.
                    if (token.Equals(PlaybackInstanceToken.Unlimited))
                        return true; // const token unlimited

                    // A token already seen passes without counting again, so a repeated play with
                    // the same token is not counted twice.
                    if (m_playbackTokens.Contains(token))
                        return true; // already accounted for

                    m_playbackTokens.Add(token);
                }
            }
            // increment count if not already present (duplicates don't count more than 1)
            IncrementSessionCount();
            return CheckLimitExceeded();
        }
    }
}
