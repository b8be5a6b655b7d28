/*
 * Routes creation of archiver objects through one replaceable static builder, so each create
 * method returns whatever the current Implementation produces.
 */
namespace Lantedor.Archiver {
    using Lantedor.Archiver.Entities;

    internal static class OmnicastArchiverBuilder {

        #region members

        private static IOmnicastArchiverBuilder m_implementation
            = new OmnicastArchiverBuilderImpl();

        #endregion

        #region properties

        public static IOmnicastArchiverBuilder Implementation {
            get {
                return m_implementation;
            }
            set {
                // The field is static and shared, so a new value affects all later calls; null
                // makes both create methods throw NullReferenceException.
                m_implementation = value;
            }
        }

        #endregion

        #region methods

        public static IGxArchiver CreateArchiver() {
            return Implementation.CreateArchiver();
        }

        public static IGxUIProxyAdapterArch CreateUIProxyAdapterArch() {
            return Implementation.CreateUIProxyAdapterArch();
        }

        #endregion
    }
}
