using System;
using System.Reflection;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Convert;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    /// <summary>
    /// Video conversion options.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class VideoConversionOptions : DependencyObject, IVideoConversionOptions, ICloneable
    {
        #region Attributes

        /// <summary>
        /// All three properties default to false or Guid.Empty until assigned. The change callback
        /// does not fire for these defaults.
        /// </summary>
        public static readonly DependencyProperty DisplayDateTimeProperty =
            DependencyProperty.Register("DisplayDateTime", typeof(bool), typeof(VideoConversionOptions),
                new PropertyMetadata(false, OnPropertyChanged));

        public static readonly DependencyProperty ExportAudioProperty =
            DependencyProperty.Register("ExportAudio", typeof(bool), typeof(VideoConversionOptions),
                new PropertyMetadata(false, OnPropertyChanged));

        /// <summary>
        /// The profile is stored only as its Guid. The matching AsfProfile is looked up by the
        /// settings control.
        /// </summary>
        public static readonly DependencyProperty ProfileProperty =
            DependencyProperty.Register("Profile", typeof(Guid), typeof(VideoConversionOptions),
                new PropertyMetadata(Guid.Empty, OnPropertyChanged));

        #endregion Attributes

        #region Properties
        
        /// <summary>
        /// Gets or sets the value indicating if the date and time shall be burned into the video.
        /// </summary>
        public bool DisplayDateTime
        {
            get
            {
                return (bool)GetValue(DisplayDateTimeProperty);
            }

            set
            {
                SetValue(DisplayDateTimeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating if the audio shall be included in the video.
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
        /// Gets or sets the profile ID used to generate the video.
        /// </summary>
        public Guid Profile
        {
            get
            {
                return (Guid)GetValue(ProfileProperty);
            }

            set
            {
                SetValue(ProfileProperty, value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Callback executed when the value in any property changed.
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event arguments</param>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public object Clone()
        {
            // Guid and bool are value types, so this copy shares no state with the source.
            // Changing the clone leaves the original untouched. The caller must cast the result.
            return new VideoConversionOptions
            {
                Profile = this.Profile,
                ExportAudio = this.ExportAudio,
                DisplayDateTime = this.DisplayDateTime
            };
        }

        #endregion Methods
    }
}
