/*
 * Represents one video conversion job as WPF dependency properties, so that views can bind to its
 * path, size, progress and localized status. The main constructor records the source and
 * destination paths and a formatted file size, then calls OnStateChanged so that Status matches
 * the initial state. Each later State change passes through a static callback to OnStateChanged,
 * which sets the localized Status text and clears the file path, progress and duration unless the
 * new state is ControllerOverloaded or Pending. The timing, time zone and format flags are plain
 * properties that raise no change notification.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]

    public class VideoFileConversion : DependencyObject, IVideoFileConversion
    {
        #region Fields

        /// <summary>
        /// Registered without a change callback, so assigning a destination, as the settings dialog
        /// does, updates bindings but does not touch the state.
        /// </summary>
        public static readonly DependencyProperty DestinationProperty = DependencyProperty.Register("Destination", typeof(string), typeof(VideoFileConversion), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(VideoFileConversion), new PropertyMetadata(TimeSpan.Zero));

        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(VideoFileConversion), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(VideoFileConversion), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(double), typeof(VideoFileConversion), new PropertyMetadata(0.0));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(string), typeof(VideoFileConversion), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SourceFilePathProperty = DependencyProperty.Register("SourceFilePath", typeof(string), typeof(VideoFileConversion), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The default state, WaitingForDestination, is the state the settings dialog checks before
        /// it applies its folder and options. WPF does not raise the callback for this default, so
        /// the constructor calls OnStateChanged itself.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(VideoConversionState), typeof(VideoFileConversion), new PropertyMetadata(VideoConversionState.WaitingForDestination, OnPropertyStateChanged));

        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(VideoFileConversion), new PropertyMetadata(String.Empty));
        #endregion

        #region Properties

        /// <summary>
        /// A plain property, not a dependency property, so bindings are not told when the settings
        /// dialog replaces it.
        /// </summary>
        public IVideoConversionOptions ConversionOptions { get; set; }

        public string Destination
        {
            get
            {
                return (string)GetValue(DestinationProperty);
            }
            set
            {
                SetValue(DestinationProperty, value);
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return (TimeSpan)GetValue(DurationProperty);
            }
            set
            {
                SetValue(DurationProperty, value);
            }
        }
        public string ErrorMessage
        {
            get
            {
                return (string)GetValue(ErrorMessageProperty);
            }
            set
            {
                SetValue(ErrorMessageProperty, value);
            }
        }
        public string FilePath
        {
            get
            {
                return (string)GetValue(FilePathProperty);
            }
            set
            {
                SetValue(FilePathProperty, value);
            }
        }

        /// <summary>
        /// Reset to 0 whenever State changes to anything other than ControllerOverloaded or
        /// Pending, so a progress value has to be set after the state change it belongs to.
        /// </summary>
        public double Progress
        {
            get
            {
                return (double)GetValue(ProgressProperty);
            }
            set
            {
                SetValue(ProgressProperty, value);
            }
        }

        public string Size
        {
            get
            {
                return (string)GetValue(SizeProperty);
            }
            set
            {
                SetValue(SizeProperty, value);
            }
        }

        public string SourceFilePath
        {
            get
            {
                return (string)GetValue(SourceFilePathProperty);
            }
            set
            {
                SetValue(SourceFilePathProperty, value);
            }
        }

        public VideoConversionState State
        {
            get
            {
                return (VideoConversionState)GetValue(StateProperty);
            }
            set
            {
                SetValue(StateProperty, value);
            }
        }

        public string Status
        {
            get
            {
                return (string)GetValue(StatusProperty);
            }
            set
            {
                SetValue(StatusProperty, value);
            }
        }

        public DateTime StartTime
        {
            get;
            set;
        }

        public DateTime EndTime
        {
            get;
            set;
        }

        public TimeZoneInfo CameraTimeZone
        {
            get;
            set;
        }

        /// <summary>
        /// Null means the flag was never set; none of the constructors assign it.
        /// </summary>
        public bool? IsG64XConversion
        {
            get;
            set;
        }

        /// <summary>
        /// Null unless the (filePath, bool) constructor was used.
        /// </summary>
        public bool? IsMp4Conversion
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Chains to the main constructor with an empty destination, so the conversion starts out
        /// waiting for one.
        /// </summary>
        public VideoFileConversion(string filePath)
            : this(filePath, string.Empty)
        {
        }

        public VideoFileConversion(string filePath, bool isMp4Conversion)
            : this(filePath, string.Empty)
        {
            // Assigned after the chained constructor has finished, including its OnStateChanged
            // call; Status does not depend on this flag.
            IsMp4Conversion = isMp4Conversion;
        }
        
        public VideoFileConversion(string filePath, string destination)
        {
            this.SourceFilePath = filePath;
            this.Destination = destination;

            // File.Exists returns false for a missing, null or inaccessible path, and in that case
            // the size shown is the formatted value for 0 bytes.
            if (File.Exists(this.SourceFilePath))
            {
                FileInfo info = new FileInfo(this.SourceFilePath);

                this.Size = TLanguage.FormatFileSize(info.Length);
            }
            else
            {
                this.Size = TLanguage.FormatFileSize(0);
            }

            // Needed because the default State raises no callback; without it, Status would stay
            // empty until the first state change.
            this.OnStateChanged();
        }

        #endregion

        private static void OnPropertyStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var vdc = d as VideoFileConversion;

            if (vdc != null)
            {
                vdc.OnStateChanged();
            }
        }

        /// <summary>
        /// Example: State set to Pending keeps FilePath, Progress and Duration; changing it to
        /// Converting afterwards updates Status and clears all three to empty, 0 and zero.
        /// </summary>
        private void OnStateChanged()
        {
            Status = GetVideoConversionStateString(State);
            if (State != VideoConversionState.ControllerOverloaded && State != VideoConversionState.Pending )
            {
                FilePath = string.Empty;
                Progress = 0;
                Duration = TimeSpan.Zero;
            }
        } 

        /// <summary>
        /// Maps each listed state to its localized string by resource id. Declared internal static
        /// so that other code can get the same text without creating an instance.
        /// </summary>
        internal static string GetVideoConversionStateString(VideoConversionState state)
        {
            string converionStateString;
            switch (state)
            {
                case VideoConversionState.Cancelled: 
                    converionStateString = TLanguage.GetString(1602);
                    break; 
                case VideoConversionState.ControllerOverloaded: 
                    converionStateString = TLanguage.GetString(2684);
                    break; 
                case VideoConversionState.CopyFailed: 
                    converionStateString = TLanguage.GetString(5932);
                    break; 
                case VideoConversionState.CopyFinished: 
                    converionStateString = TLanguage.GetString(5931);
                    break; 
                case VideoConversionState.Converting: 
                    converionStateString = TLanguage.GetString(1547);
                    break; 
                case VideoConversionState.InvalidArchiveSource: 
                    converionStateString = TLanguage.GetString(12008);
                    break; 
                case VideoConversionState.TransferInProgress:
                    converionStateString = TLanguage.GetString(10783);
                    break;
                case VideoConversionState.Pending:
                    converionStateString = TLanguage.GetString(2655);
                    break;
                case VideoConversionState.WaitingForDestination: 
                    converionStateString = TLanguage.GetString(2658);
                    break; 
                case VideoConversionState.WaitingForCopyDestinationFolder: 
                    converionStateString = TLanguage.GetString(12820);
                    break;
                // Any state value without its own case falls back to this generic string instead
                // of throwing.
                default: 
                    converionStateString = TLanguage.GetString(708);
                    break;
            }
            return converionStateString;
        }
    }
}
