using Lantedor.Archiver.Entities;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Coded version of Archiver builder, it allows you to override some some parts of the standard Omnicast Archiver.
    /// </summary>
    internal class OmnicastArchiverBuilderImpl : IOmnicastArchiverBuilder
    {
        #region IOmnicastArchiverBuilder Members

        /// <summary>
        /// Each call creates a new COM archiver object; nothing is cached or shared between
        /// callers.
        /// </summary>
        public IGxArchiver CreateArchiver()
        {
            return new GxArchiverClass();
        }

        /// <summary>
        /// Returns a fresh adapter on every call, independent of any archiver created earlier.
        /// </summary>
        public IGxUIProxyAdapterArch CreateUIProxyAdapterArch()
        {
            return new GxUIProxyAdapterArchClass();

        }
        #endregion
    }
}
