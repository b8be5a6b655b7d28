using System;

namespace Lantedor.StreamManagement.Role.Common
{
    /// <summary>
    /// Utility struct used as a key to a dictionary, storing an ordered pair of guids.
    /// </summary>
    internal struct GuidTuple: IEquatable<GuidTuple>
    {
        #region Fields
        /// <summary>
        /// Order matters: (a, b) and (b, a) are different keys, since both Equals and the hash are
        /// positional.
        /// </summary>
        private readonly Guid m_first;
        private readonly Guid m_second;

        #endregion

        /// <summary>
        /// Initializes a new instance of the GuidTuple struct.
        /// </summary>
        public GuidTuple(Guid first, Guid second)
        {
            m_first = first;
            m_second = second;
        }

        /// <summary>
        /// The first element of the tuple.
        /// </summary>
        public Guid First
        {
            get { return m_first; }
        }

        /// <summary>
        /// The second element of the tuple.
        /// </summary>
        public Guid Second
        {
            get { return m_second; }
        }
        
        #region Operators

        #region  Hash Code

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap around instead of throwing when built with
            // overflow checking.
            unchecked
            {
                const int Prime1 = 17;
                const int Prime2 = 486187739;

                return (Prime1 * Prime2 + m_first.GetHashCode()) * Prime2 + m_second.GetHashCode();
            }
        }

        #endregion

        #region Equal

        /// <summary>
        /// Whether an object is equal to this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Only a boxed GuidTuple can be equal; any other type, or null, gives false.
            return (obj != null) && (typeof(GuidTuple) == obj.GetType()) && Equals((GuidTuple)obj);
        }

        /// <summary>
        /// Whether another GuidTuple is equal to this instance.
        /// </summary>
        public bool Equals(GuidTuple other)
        {
            return other.m_first == m_first && other.m_second == m_second;
        }

        #endregion

        #endregion
    }
}
