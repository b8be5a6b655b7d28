using System;
using System.Text;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;
using Lantedor.Workspace.Interfaces.Options;

namespace Lantedor.Epsilon.ModuleVideo.Options.Video
{
    /// <summary>
    /// VideoOptionsExtension is an extension class, implementing IOptionsExtension, to register options related to Video.
    /// </summary>
    [Serializable]
    [OptionExtension("VideoOptionsExtension.xml")]
    [AllowOfflineExecution]
    [FeatureAvailability(new string[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    [SupportedApplicationType(Synergis.Common.Enumerations.ApplicationType.Security)]
    public sealed class VideoOptionsExtension : Synergis.Windows.Data.Options.OptionsExtensionBase
    {
        #region Properties...

        /// <summary>
        /// Gets or sets the duration of playback during an event's alarm.
        /// </summary>
        [UserPersistence("EventPlaybackDuration", true)]
        public int EventPlaybackDuration
        {
            get
            {
                return (int)this["EventPlaybackDuration"];
            }
            set
            {
                this["EventPlaybackDuration"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the delay of playback during an event's alarm.
        /// </summary>
        [UserPersistence("EventPlaybackDelay", true)]
        public int EventPlaybackDelay
        {
            get
            {
                return (int)this["EventPlaybackDelay"];
            }
            set
            {
                this["EventPlaybackDelay"] = value;
            }
        }

        /// <summary>
        /// Gets or sets n indicator specifying if live video cache is enabled.
        /// </summary>
        [MachinePersistence("IsLiveCachingEnabled")]
        public bool IsLiveCachingEnabled
        {
            get
            {
                return (bool)this["IsLiveCachingEnabled"];
            }
            set
            {
                this["IsLiveCachingEnabled"] = value;
            }
        }

        /// <summary>
        /// Gets or sets n indicator specifying if live video is degraded to improve performance.
        /// </summary>
        [MachinePersistence("DegradedVideoQuality")]
        public bool DegradedVideoQuality
        {
            get
            {
                return (bool)this[Lantedor.Epsilon.Common.Interfaces.Options.OptionNames.DegradedVideoQuality];
            }
            set
            {
                this[Lantedor.Epsilon.Common.Interfaces.Options.OptionNames.DegradedVideoQuality] = value;
            }
        }

        /// <summary>
        /// Gets or sets where video files are stored.
        /// </summary>
        [MachinePersistence("CacheLocation")]
        public CacheLocationMode CacheLocation
        {
            get
            {
                return (CacheLocationMode)this["CacheLocation"];
            }
            set
            {
                this["CacheLocation"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the cache folder where video files are stored.
        /// </summary>
        [MachinePersistence("CacheSpecificFolder")]
        public string CacheSpecificFolder
        {
            get
            {
                return (string)this["CacheSpecificFolder"];
            }
            set
            {
                this["CacheSpecificFolder"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the cache maximum size in GB.
        /// </summary>
        [MachinePersistence("CacheMaximumSize")]
        public int CacheMaximumSize
        {
            get
            {
                return (int)this["CacheMaximumSize"];
            }
            set
            {
                this["CacheMaximumSize"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the jitter buffer size used when receiving streaming media content.
        /// </summary>
        [MachinePersistence("JitterBuffer")]
        public int JitterBuffer
        {
            get
            {
                return (int)this["JitterBuffer"];
            }
            set
            {
                this["JitterBuffer"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the default stream usage (stream priority).
        /// </summary>
        [MachinePersistence("DefaultStreamUsage")]
        public Synergis.Common.Enumerations.StreamUsage DefaultStreamUsage
        {
            get
            {
                return (Synergis.Common.Enumerations.StreamUsage)this["DefaultStreamUsage"];
            }
            set
            {
                this["DefaultStreamUsage"] = value;
            }
        }

        /// <summary>
        /// Gets or sets if the video should be de-interlaced or handled as-is.  Interlaced is two fields of a video frame that are taken at two different times. This is done to produce the illusion of twice as many frames per second allowing the video to be played back without an annoying flicker.
        /// </summary>
        [MachinePersistence("DeInterlacing")]
        public bool DeInterlacing
        {
            get
            {
                return (bool)this["DeInterlacing"];
            }
            set
            {
                this["DeInterlacing"] = value;
            }
        }

        /// <summary>
        /// Gets or sets if the video should be stretched when placed into a tile or keep the aspect ratio.
        /// </summary>
        [MachinePersistence("StretchVideoToTile")]
        public bool StretchVideoToTile
        {
            get
            {
                return (bool)this["StretchVideoToTile"];
            }
            set
            {
                this["StretchVideoToTile"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the indicator specifying whether the talk unit acts like walkie talkie or not. When PushToTalk = false, user can leave the speaker button down, but will cause more latency to receive audio message replies.
        /// </summary>
        [MachinePersistence("PushToTalk")]
        public bool PushToTalk
        {
            get
            {
                return (bool)this["PushToTalk"];
            }
            set
            {
                this["PushToTalk"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum jump time to back up or skip forward.
        /// </summary>
        [UserPersistence("JumpTime", true)]
        public int JumpTime
        {
            get
            {
                return (int)this["JumpTime"];
            }
            set
            {
                this["JumpTime"] = value;
            }
        }

        /// <summary>
        /// Gets or sets which type of media type to play first (if available)
        /// </summary>
        [MachinePersistence("PrioritizedPlaybackSource")]
        public PlaybackSourceType PrioritizedPlaybackSource
        {
            get
            {
                return (PlaybackSourceType)this["PrioritizedPlaybackSource"];
            }

            set
            {
                this["PrioritizedPlaybackSource"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the hardware acceleration flag to use GPU power.
        /// </summary>
        [MachinePersistence("HardwareAcceleration")]
        public bool HardwareAcceleration
        {
            get
            {
                // Only the getter checks feature availability: when the feature is unavailable it
                // returns false whatever is stored, so the registered default of true and any
                // saved value are hidden but kept. The setter still writes, so a value saved while
                // the feature is unavailable takes effect once the feature becomes available.
                return FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "9686AEC1-1E7E-4C34-B4F0-498C96E35FFB" }) ? (bool)this["HardwareAcceleration"] : false;
            }
            set
            {
                this["HardwareAcceleration"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag to clear cache folder when logging off.
        /// </summary>
        [MachinePersistence("ClearCacheAtLogoff")]
        public bool ClearCacheAtLogoff
        {
            get
            {
                return (bool)this["ClearCacheAtLogoff"];
            }
            set
            {
                this["ClearCacheAtLogoff"] = value;
            }
        }

        ///<summary>
        /// Gets or sets whether to display bounding boxes or not.
        /// </summary>
        [MachinePersistence("DefaultShowOverlays")]
        public bool DefaultShowOverlays
        {
            get
            {
                return (bool)this["DefaultShowOverlays"];
            }
            set
            {
                this["DefaultShowOverlays"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the last selected playback mode.
        /// </summary>
        [LocalPersistence("LastSelectedPlaybackMode")]
        public PlaybackMode LastSelectedPlaybackMode
        {
            get
            {
                return (PlaybackMode)this["LastSelectedPlaybackMode"];
            }

            set
            {
                this["LastSelectedPlaybackMode"] = value;
            }
        }


        #endregion

        #region Constructor...

        // The static constructor registers every key with its type and default before any instance
        // exists. The getters cast this[...] directly, so a key that is not registered here would
        // fail when its getter is first read instead of falling back to a default.
        static VideoOptionsExtension()
        {
            RegisterDependencies();
        }

        /// <summary>
        /// Constructor. For internal use only.
        /// </summary>
        public VideoOptionsExtension()
        {
        }

        #endregion

        #region Overrides...

        /// <summary>
        /// Create the options pages
        /// </summary>
        /// <param name="container">Property container.</param>
        protected override void AddPages(IDependencyPropertyContainer container)
        {
            // The workspace is cast to the Epsilon IWorkspace here, and again on the next line to
            // read the application type from its Proxy. This throws if the host supplies a
            // workspace of a different type.
            VideoOptionsPage page = new VideoOptionsPage(container, (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)Workspace);
            // The application type is set on the page after it is constructed but before it is
            // added.
            page.ApplicationType = ((Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)Workspace).Proxy.ApplicationType;
            AddPage(page);
        }

        /// <summary>
        /// Loads the options and notifies the video options page.
        /// </summary>
        protected override void LoadOptions()
        {
            // The base class loads the stored values first, so the page is notified only after the
            // properties hold the loaded values.
            base.LoadOptions();

            // The page is notified only if pages have already been displayed. When LoadOptions
            // runs before AddPages, there is no page to notify yet.
            if (DisplayedPages.Count > 0)
            {
                // The lookup uses InternalName ("Video", set in SetProperties) as its key. The
                // "as" cast yields null instead of throwing if the entry is missing or of another
                // page type, and the null check then skips the notification.
                VideoOptionsPage page = OwnedPages[InternalName] as VideoOptionsPage;
                if (page != null)
                {
                    page.OptionsLoaded();
                }
            }
        }

        #endregion

        #region Private Methods...

        private static void RegisterDependencies()
        {
            // Each key string here must match the one used by its property accessor. A mismatch
            // leaves the property reading a key that was never registered, and its cast then
            // fails. The default value must also be of the registered type, because the getters
            // unbox it with a direct cast (for example, an int default of 120, not 120L).
            RegisterDependency("EventPlaybackDuration", typeof(int), typeof(VideoOptionsExtension), 120);
            RegisterDependency("EventPlaybackDelay", typeof(int), typeof(VideoOptionsExtension), 15);
            RegisterDependency("IsLiveCachingEnabled", typeof(bool), typeof(VideoOptionsExtension), true);
            RegisterDependency("CacheLocation", typeof(CacheLocationMode), typeof(VideoOptionsExtension), CacheLocationMode.UserAccount);
            // The empty-string default keeps the string getter from returning null before a folder
            // is chosen.
            RegisterDependency("CacheSpecificFolder", typeof(string), typeof(VideoOptionsExtension), string.Empty);
            RegisterDependency("CacheMaximumSize", typeof(int), typeof(VideoOptionsExtension), 8);
            RegisterDependency("JitterBuffer", typeof(int), typeof(VideoOptionsExtension), 50);
            // default(...) of an enum is its zero value, so the default for stream usage, playback
            // source and playback mode depends on which member each enum numbers as zero.
            RegisterDependency("DefaultStreamUsage", typeof(Synergis.Common.Enumerations.StreamUsage), typeof(VideoOptionsExtension), default(Synergis.Common.Enumerations.StreamUsage));
            // This key comes from a shared OptionNames constant, not a literal, so renaming that
            // constant renames the stored key as well. Its property and registration must both
            // keep using the same constant.
            RegisterDependency(Lantedor.Epsilon.Common.Interfaces.Options.OptionNames.DegradedVideoQuality, typeof(bool), typeof(VideoOptionsExtension), false);
            RegisterDependency("DeInterlacing", typeof(bool), typeof(VideoOptionsExtension), false);
            RegisterDependency("StretchVideoToTile", typeof(bool), typeof(VideoOptionsExtension), false);
            RegisterDependency("PushToTalk", typeof(bool), typeof(VideoOptionsExtension), false);
            RegisterDependency("JumpTime", typeof(int), typeof(VideoOptionsExtension), 30);
            RegisterDependency("PrioritizedPlaybackSource", typeof(PlaybackSourceType), typeof(VideoOptionsExtension), default(PlaybackSourceType));
            RegisterDependency("HardwareAcceleration", typeof(bool), typeof(VideoOptionsExtension), true);
            RegisterDependency("ClearCacheAtLogoff", typeof(bool), typeof(VideoOptionsExtension), false);
            RegisterDependency("DefaultShowOverlays", typeof(bool), typeof(VideoOptionsExtension), true);
            RegisterDependency("LastSelectedPlaybackMode", typeof(PlaybackMode), typeof(VideoOptionsExtension), default(PlaybackMode));
        }

        /// <summary>
        /// Define the name of the options page and its icon.
        /// </summary>
        protected override void SetProperties()
        {
            Title = Sentinel.Resources.TLanguage.GetString(4600);
            PageTitle = Sentinel.Resources.TLanguage.GetString(5291);
            Icon = Sentinel.Resources.ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.LargeImage.StatusCameraControlLive);
            InternalName = "Video";
            // Priority sets where this page is ordered among the other option pages.
            Priority = 9;
        }

        #endregion
    }
}
