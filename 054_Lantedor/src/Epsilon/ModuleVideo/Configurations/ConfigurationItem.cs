using System;
using Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public sealed class ConfigurationItem : DependencyObject
    {
        public static readonly DependencyProperty HasMetadataAttachedProperty = DependencyProperty.Register("HasMetadataAttached", typeof(bool), typeof(ConfigurationItem), new UIPropertyMetadata(false));
        public static readonly DependencyProperty HasMicrophoneAttachedProperty = DependencyProperty.Register("HasMicrophoneAttached", typeof(bool), typeof(ConfigurationItem), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsFailoverAvailableProperty = DependencyProperty.Register("IsFailoverAvailable", typeof(bool), typeof(ConfigurationItem), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsAuxiliaryArchiverConfigProperty = DependencyProperty.Register("IsAuxiliaryArchiverConfig", typeof(bool), typeof(ConfigurationItem), new PropertyMetadata(false));
        /// <summary>
        /// Unlike the other flags, this defaults to true, so encryption counts as supported until
        /// told otherwise.
        /// </summary>
        public static readonly DependencyProperty IsEncryptionSupportedProperty = DependencyProperty.Register("IsEncryptionSupported", typeof(bool), typeof(ConfigurationItem), new UIPropertyMetadata(true));
        /// <summary>
        /// A coerce callback is registered, so the stored value can differ from what a caller
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty UseCustomSettingsProperty = DependencyProperty.Register("UseCustomSettings", typeof(bool), typeof(ConfigurationItem), new PropertyMetadata(false, OnPropertyUseCustomSettingsChanged, OnPropertyUseCustomSettingsCoerce));
        public static readonly DependencyProperty VideoRecordingProperty =
            DependencyProperty.Register("VideoRecording", typeof(VideoRecordingInfo), typeof(ConfigurationItem), 
                                        new PropertyMetadata(null));

        // Using a DependencyProperty as the backing store for VideoStream.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty VideoStreamProperty =
            DependencyProperty.Register("VideoStream", typeof(Synergis.Common.Enumerations.StreamUsage), typeof(ConfigurationItem), 
                                        new PropertyMetadata(Synergis.Common.Enumerations.StreamUsage.Live, OnVideoStreamChanged));

        /// <summary>
        /// The presenter must be non-null, because setting UseCustomSettings below runs its coerce
        /// and changed callbacks, and both read it.
        /// </summary>
        public ConfigurationItem(RecordingPagePresenter presenter, string roleName, Guid entityGuid, bool useCustomSettings)
        {
            // This must be stored before UseCustomSettings is set. The coerce callback reads
            // m_presenter.IsActive, and the changed callback calls m_presenter.
            m_presenter = presenter;
            this.EntityGuid = entityGuid;
            this.RoleName = roleName;
            // If the presenter is not active, coercion keeps the current value, which is the
            // default false, so the argument is dropped. The changed callback only fires when the
            // effective value differs from false.
            UseCustomSettings = useCustomSettings;

            VideoRecording = new VideoRecordingInfo();
            // Any edit inside the recording info is reported to the page the same way as a change
            // to a property on this item.
            VideoRecording.Modified += OnModified;
        }

        /// <summary>
        /// A guid identifying the Entity associated with this item
        /// </summary>
        public Guid EntityGuid { get; private set; }

        public bool IsFailoverAvailable
        {
            get { return (bool)GetValue(IsFailoverAvailableProperty); }
            set { SetValue(IsFailoverAvailableProperty, value); }
        }

        public bool HasMetadataAttached
        {
            get { return (bool)GetValue(HasMetadataAttachedProperty); }
            set { SetValue(HasMetadataAttachedProperty, value); }
        }

        public bool HasMicrophoneAttached
        {
            get { return (bool)GetValue(HasMicrophoneAttachedProperty); }
            set { SetValue(HasMicrophoneAttachedProperty, value); }
        }
        public bool IsAuxiliaryArchiverConfig
        {
            get { return (bool)GetValue(IsAuxiliaryArchiverConfigProperty); }
            set { SetValue(IsAuxiliaryArchiverConfigProperty, value); }
        }

        /// <summary>
        /// Returns whether encryption is supported by the entity
        /// </summary>
        public bool IsEncryptionSupported
        {
            get
            { 
                return (bool)GetValue(IsEncryptionSupportedProperty);
            }

            set
            {
                SetValue(IsEncryptionSupportedProperty, value);
            }
        }

        /// <summary>
        /// This is computed on every read and is not a dependency property. Changing
        /// IsAuxiliaryArchiverConfig raises no change notification for this image.
        /// </summary>
        public ImageSource RoleImage
        {
            get
            {
                if (IsAuxiliaryArchiverConfig)
                    return Sentinel.Resources.ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.Role_ArchiverExt);
               else
                    return Sentinel.Resources.ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.Role_Archiver);
            }
        }

        public string RoleName { get; private set; }

        public bool UseCustomSettings
        {
            get { return (bool)GetValue(UseCustomSettingsProperty); }
            set { SetValue(UseCustomSettingsProperty, value); }
        }

        public VideoRecordingInfo VideoRecording
        {
            get { return (VideoRecordingInfo)GetValue(VideoRecordingProperty); }
            set { SetValue(VideoRecordingProperty, value); }
        }

        public Synergis.Common.Enumerations.StreamUsage VideoStream
        {
            get { return (Synergis.Common.Enumerations.StreamUsage)GetValue(VideoStreamProperty); }
            set { SetValue(VideoStreamProperty, value); }
        }

         private static void OnPropertyUseCustomSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
         {
             var item = d as ConfigurationItem;
             if (item != null)
             {
                 // Notify that overall values could have changed.
                 // Since the value of custom settings are not embedded in this item, 
                 // we won't be able to check for the changes, so just go straight!
                 item.OnModified(item, null);
             }
        }

        // Called when we change the stream usage on this item
        private static void OnVideoStreamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as ConfigurationItem;
            if (item != null)
            {
                // Notify that overall values could have changed.
                // Since the value of custom settings are not embedded in this item, 
                // we won't be able to check for the changes, so just go straight!
                item.OnModified(item, null);
            }
        }

        /// <summary>
        /// Both callers pass null arguments, so this must not read args. It only asks the page to
        /// refresh its bindings.
        /// </summary>
        private void OnModified(object sender, EventArgs args)
        {
             m_presenter.FirePropertyChanged();
        }

        /// <summary>
        /// Coercion runs before OnPropertyUseCustomSettingsChanged. A value held back here raises
        /// no change and no page notification.
        /// </summary>
        private static object OnPropertyUseCustomSettingsCoerce(DependencyObject d, object basevalue)
        {
            var item = d as ConfigurationItem;
            if (item != null) 
            {
                return item.OnUseCustomSettingsCoerce(basevalue);
            }
            return basevalue;
        }

        /// <summary>
        /// When we scroll back to this item, we want to keep the checkbox situation 
        /// the one just before we left.
        /// </summary>
        private object OnUseCustomSettingsCoerce(object basevalue)
        {
            // While the presenter is inactive, every assignment is coerced back to the current
            // value. This keeps the checkbox state the item had when the user left it. For
            // example, current true, assigned false, inactive: the result stays true.
            if (m_presenter.IsActive)
            {
                return basevalue;
            }
            return UseCustomSettings;
        }

        private RecordingPagePresenter m_presenter;
    }
}
