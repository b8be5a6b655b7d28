using Lantedor.Configuration;
using Lantedor.Media.Gateway.Controllers.Api;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Supported video formats
    /// </summary>
    [ConfigurationClass]
    internal class SupportedVideoFormatConfiguration
    {
        /// <summary>
        /// Gets or sets the supported format.
        /// </summary>
        [ConfigurationProperty(Name = "Video", DefaultValue = SupportedVideoFormat.Mjpeg)]
        public SupportedVideoFormat Format { get; set; }
    }
}
