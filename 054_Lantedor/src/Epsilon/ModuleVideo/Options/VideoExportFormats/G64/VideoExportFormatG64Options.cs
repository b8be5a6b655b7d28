using System;
using System.Windows;
using Lantedor.Epsilon.ModuleVideo.Export;
using Lantedor.Synergis.Common.Interfaces.Export;

namespace Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64
{
    /// <summary>
    /// The settings for exporting a video file G64.
    /// </summary>
	public class VideoExportFormatG64Options : DependencyObject, IVideoExportFormatOptions
    {

        /// <summary>
        /// Identifies the DeleteIntermediaryFiles dependency property
        /// </summary>
        public static readonly DependencyProperty DeleteIntermediaryFilesProperty = DependencyProperty.Register("DeleteIntermediaryFiles", typeof(bool), typeof(VideoExportFormatG64Options), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the EncryptFiles dependency property
        /// </summary>
        public static readonly DependencyProperty EncryptFilesProperty = DependencyProperty.Register("EncryptFiles", typeof(bool), typeof(VideoExportFormatG64Options), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the EncryptionKey dependency property
        /// </summary>
        public static readonly DependencyProperty EncryptionKeyProperty = DependencyProperty.Register("EncryptionKey", typeof(string), typeof(VideoExportFormatG64Options), new UIPropertyMetadata(string.Empty, EncryptionKeyPropertyChangedCallback));

        /// <summary>
        /// Delete intermediary files used by the tool to convert to the output format.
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
        /// Whether or not to encrypt the G64 files, with a password. Encryption requires the <see cref="EncryptionKey"/>
        /// as well.
        /// </summary>
        public bool EncryptFiles
        {
            get
            {
                return (bool)GetValue(EncryptFilesProperty);
            }
            set
            {
                SetValue(EncryptFilesProperty, value);
            }
        }

        /// <summary>
        /// Raised from the property callback, so it fires for every change to EncryptionKey,
        /// including changes from bindings and styles that bypass the CLR setter. Setting an equal
        /// value raises nothing.
        /// </summary>
        public event EventHandler EncryptionKeyChanged;

        /// <summary>
        /// The key used to encrypt the video files if <see cref="EncryptFiles"/> is true.
        /// </summary>
        public string EncryptionKey
        {
            get
            {
                return (string)GetValue(EncryptionKeyProperty);
            }
            set
            {
                // Keep this a bare SetValue. WPF bindings write the dependency property directly,
                // so extra logic here would be skipped.
                SetValue(EncryptionKeyProperty, value);
            }
        }

        private void OnEncryptionKeyChanged()
        {
            // Null when no handler is attached.
            if (EncryptionKeyChanged != null)
            {
                EncryptionKeyChanged(this, new EventArgs());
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
                return typeof(VideoExportFormatG64);
            }
        }

        /// <summary>
        /// Registered in the EncryptionKeyProperty metadata. WPF calls it on the instance whose key
        /// changed, after the new value is stored.
        /// </summary>
        private static void EncryptionKeyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var optionsItem = d as VideoExportFormatG64Options;
            // Always true for this class and its subclasses, since the property is registered on
            // this type.
            if (optionsItem != null)
            {
                optionsItem.OnEncryptionKeyChanged();
            }
        }
    }
}
