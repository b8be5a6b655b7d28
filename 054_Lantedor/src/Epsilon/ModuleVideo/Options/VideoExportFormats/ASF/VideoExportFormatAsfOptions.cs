using System;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Export;

namespace Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.ASF
{
    /// <summary>
    /// The settings for exporting a video file ASF.
    /// </summary>
	public class VideoExportFormatAsfOptions : DependencyObject, IVideoExportFormatOptions
    {
        /// <summary>
        /// Identifies the DisplayDateTime dependency property
        /// </summary>
        public static readonly DependencyProperty DisplayDateTimeProperty = DependencyProperty.Register("DisplayDateTime", typeof(bool), typeof(VideoExportFormatAsfOptions), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the ExportAudio dependency property
        /// </summary>
        public static readonly DependencyProperty ExportAudioProperty = DependencyProperty.Register("ExportAudio", typeof(bool), typeof(VideoExportFormatAsfOptions), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the DeleteIntermediaryFiles dependency property
        /// </summary>
        public static readonly DependencyProperty DeleteIntermediaryFilesProperty = DependencyProperty.Register("DeleteIntermediaryFiles", typeof(bool), typeof(VideoExportFormatAsfOptions), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the profile dependency property
        /// </summary>
        public static readonly DependencyProperty ProfileProperty = DependencyProperty.Register("Profile", typeof(Guid), typeof(VideoExportFormatAsfOptions), new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Whether or not to display date and time when exporting.
        /// </summary>
        public bool DisplayDateTime
        {
            get
            {
                // The unboxing cast cannot fail because the property is registered as bool with a
                // default of false, so every flag here starts off.
                return (bool)GetValue(DisplayDateTimeProperty);
            }
            set
            {
                // As with any DependencyObject, SetValue throws when called from a thread other
                // than the one that created this object.
                SetValue(DisplayDateTimeProperty, value);
            }
        }

        /// <summary>
        /// Whether or not to export the audio when exporting.
        /// </summary>
        public bool ExportAudio
        {
            get
            {
                return (bool)GetValue(ExportAudioProperty);
            }
            set
            {
                SetValue(ExportAudioProperty, value);
            }
        }

        /// <summary>
        /// Delete intermediary files used by the tool to convert to the output format.
        /// E.G. AVI files for the ASF format.
        /// </summary>
        public bool DeleteIntermediaryFiles
        {
            get
            {
                return (bool)GetValue(DeleteIntermediaryFilesProperty);
            }
            set
            {
                SetValue(DeleteIntermediaryFilesProperty, value);
            }
        }

        /// <summary>
        /// The profile that will be used. Use an empty guid to pass no profile.
        /// </summary>
        public Guid Profile
        {
            get
            {
                // Guid.Empty is the registered default, so no profile is passed unless one is set.
                return (Guid)GetValue(ProfileProperty);
            }
            set
            {
                // Bindings write ProfileProperty directly, so code added to this setter would not
                // run for them.
                SetValue(ProfileProperty, value);
            }
        }

        /// <summary>
        /// The type of video export format.
        /// </summary>
        public Type VideoExportFormatType
        {
            get
            {
                // Not virtual, unlike the G64 and MP4 options, so a derived class cannot override
                // the reported format type.
                return typeof(Epsilon.ModuleVideo.Export.VideoExportFormatAsf);
            }
        }
    }
}
