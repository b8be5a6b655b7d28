using Lantedor.SpecificationPattern;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// A limited session specification.
    /// </summary>
    /// <seealso cref="Lantedor.SpecificationPattern.CompositeSpecification{Lantedor.StreamManagement.Admittance.Session}" />
    public class LimitedSessionSpecification : CompositeSpecification<Session>
    {
        #region members
        /// <summary>
        /// The streaming mode
        /// </summary>
        protected readonly StreamingMode StreamingMode;
        /// <summary>
        /// Grows with each matching candidate and is never decremented, so the count covers the
        /// whole life of this specification. The increment is not synchronized.
        /// </summary>
        private int m_actual;
        /// <summary>
        /// Gets the maximum number of session.
        /// </summary>
        /// <value>
        /// The maximum session.
        /// </value>
        public int MaximumSession { get; private set; }
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="LimitedSessionSpecification"/> class.
        /// </summary>
        /// <param name="maximumSession">The maximum session.</param>
        /// <param name="streamingMode">The streaming mode.</param>
        public LimitedSessionSpecification(int maximumSession, StreamingMode streamingMode)
        {
            MaximumSession = maximumSession;
            StreamingMode = streamingMode;
        }

        /// <summary>
        /// A satifying specification
        /// </summary>
        /// <param name="candidate">Candidate to validate</param>
        /// <returns><c>True</c> if the candidate is satifying the current specification; <c>False</c> otherwise</returns>
        public override bool IsSatisfiedBy(Session candidate)
        {
            // Sessions in another streaming mode are neither counted nor limited.
            if (!IsSpecificSession(candidate))
                return true; // no test
            // The candidate is counted before the check, so it counts against the limit itself.
            IncrementSessionCount();
            return CheckLimitExceeded();
        }

        #region protected members

        /// <summary>
        /// Determines whether [is specific session] [the specified candidate].
        /// </summary>
        /// <param name="candidate">The candidate.</param>
        /// <returns></returns>
        protected bool IsSpecificSession(Session candidate)
        {
            return candidate.StreamingMode == StreamingMode;
        }

        /// <summary>
        /// Checks the limit exceeded.
        /// </summary>
        /// <returns></returns>
        protected bool CheckLimitExceeded()
        {
            // True means the candidate is admitted. Example: with MaximumSession 2, the first and
            // second matching sessions pass and the third fails.
            return m_actual <= MaximumSession;
        }

        /// <summary>
        /// Increments the session count.
        /// </summary>
        protected void IncrementSessionCount()
        {
            m_actual++;
        }

        #endregion
    }
}
