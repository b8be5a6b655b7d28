using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Options.Video
{
    /// <summary>
    /// Where the cached data is stored.
    /// </summary>
    public enum CacheLocationMode
    {
        /// <summary>
        /// The required data will be located in UserAccount
        /// </summary>
        [Enumeration(ResourceId = 5285)]
        UserAccount = 0,

        /// <summary>
        /// The required data will be located in the specified folder
        /// </summary>
        [Enumeration(ResourceId = 5284)]
        SpecificFolder = 1,
    }
}
