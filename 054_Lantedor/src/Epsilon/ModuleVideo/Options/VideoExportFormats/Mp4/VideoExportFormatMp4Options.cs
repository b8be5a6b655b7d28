using System;
using System.Windows;
using Lantedor.VideoSurveillance.Module.Export.VideoExportFormats.Mp4;
using Lantedor.Synergis.Common.Interfaces.Export;

namespace Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.Mp4
{
    /// <summary>
    /// The settings for exporting a video file MP4.
    /// </summary>
	public class VideoExportFormatMp4Options : DependencyObject, IVideoExportFormatOptions
    {

        /// <summary>
        /// Identifies the ExportAudio dependency property
        /// </summary>
        public static readonly DependencyProperty ExportAudioProperty = DependencyProperty.Register("ExportAudio", typeof(bool), typeof(VideoExportFormatMp4Options), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the DeleteIntermediaryFiles dependency property
        /// </summary>
        public static readonly DependencyProperty DeleteIntermediaryFilesProperty = DependencyProperty.Register("DeleteIntermediaryFiles", typeof(bool), typeof(VideoExportFormatMp4Options), new PropertyMetadata(false));

        /// <summary>
        /// Whether or not to export the audio when exporting.
        /// </summary>
        public bool ExportAudio
        {
            get
            {
                // Defaults to false, so exports carry no audio unless this is set.
                return (bool)GetValue(ExportAudioProperty);
            }
            set
            {
                SetValue(ExportAudioProperty, value);
            }
        }

        /// <summary>
        /// Delete intermediary files used by the tool to convert to the output format.
        /// E.G. AVI files for the MP4 and ASF format.
        /// </summary>
        public bool DeleteIntermediaryFiles
        {
            get
            {
                return (bool)GetValue(DeleteIntermediaryFilesProperty);
            }
            set
            {
                // Bindings write DeleteIntermediaryFilesProperty directly, so code added to this
                // setter would not run for them.
                SetValue(DeleteIntermediaryFilesProperty, value);
            }
        }

        /// <summary>
        /// The type of video export format.
        /// </summary>
        public virtual Type VideoExportFormatType
        {
            get
            {
                // Virtual so a derived options class can report another export format type.
                return typeof(VideoExportFormatMp4);
            }
        }
    }
}
