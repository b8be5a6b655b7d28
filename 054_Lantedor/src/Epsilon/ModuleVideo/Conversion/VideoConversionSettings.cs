using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Convert;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    /// <summary>
    /// Video conversion settings.
    /// </summary>
    public class VideoConversionSettings
    {
        #region Properties

        /// <summary>
        /// Gets the collection of <see cref="IVideoFileConversion"/> to process.
        /// </summary>
        public IList<IVideoFileConversion> ConversionFiles { get; private set; }

        /// <summary>
        /// Gets the video conversion options.
        /// </summary>
        public IVideoConversionOptions ConversionOptions { get; private set; }
        
        /// <summary>
        /// Gets the destination folder for the video conversion.
        /// </summary>
        public string DestinationFolder { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The references are stored as given, with no copy or null check. Later changes the caller
        /// makes to the list are visible through ConversionFiles.
        /// </summary>
        public VideoConversionSettings(IVideoConversionOptions options, IList<IVideoFileConversion> files, string destination)
        {
            ConversionOptions = options;
            ConversionFiles = files;
            DestinationFolder = destination;
        }

        #endregion Methods
    }
}
