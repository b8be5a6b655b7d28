using System;

namespace Lantedor.Media.Gateway.Utility
{
    #region struct GuidId<T>

    /// <summary>
    /// Token Id Struct.
    /// </summary>
    public struct GuidId<T>
    {
        private readonly Guid m_value;

        /// <summary>
        /// Create new instance of GuidId class with specified value.
        /// </summary>
        public GuidId(Guid value)
        {
            m_value = value;
        }

        /// <summary>
        /// Convert GuidId class to its Guid value.
        /// </summary>
        public static explicit operator Guid(GuidId<T> id)
        {
            return id.m_value;
        }


        /// <summary>
        /// Convert Guid to GuidId class with specified value.
        /// </summary>
        public static explicit operator GuidId<T>(Guid value)
        {
            return new GuidId<T>(value);
        }
    }

    #endregion
}
