using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    /// <summary>
    /// View Model for the VideoConversionDialog.
    /// </summary>
    [Obfuscation(ApplyToMembers = false, Exclude = false)]
    public class VideoConversionDialogPresenter : DependencyObject
    {
        #region Attributes

        public static readonly DependencyProperty IsConversionInProgressProperty =
            DependencyProperty.Register("IsConversionInProgress", typeof(bool), typeof(VideoConversionDialogPresenter), new PropertyMetadata(false));

        private IVideoConversionService m_videoConversionService;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets the collection of all the video file conversions.
        /// </summary>
        public ReadOnlyObservableCollection<IVideoFileConversion> FileConversions
        {
            get
            {
                // Null until Initialize has supplied a service.
                return m_videoConversionService == null ? null : m_videoConversionService.FileConversions;
            }
        }

        /// <summary>
        /// Indicates if there are conversions in progress.
        /// </summary>
        public bool IsConversionInProgress
        {
            get
            {
                return (bool)GetValue(IsConversionInProgressProperty);
            }

            set
            {
                SetValue(IsConversionInProgressProperty, value);
            }
        }
        #endregion Properties

        #region Methods

        public void Dispose()
        {
            // Only the event handlers are removed. The service itself is not disposed and remains
            // the caller's.
            UnsubscribeVideoConversionService();
        }

        private void OnConversionsChanged(object sender, EventArgs e)
        {
            // Item state changes do not re-query command availability by themselves. This makes
            // WPF re-run the Cancel and Clear CanExecute handlers.
            CommandManager.InvalidateRequerySuggested();
        }
        
        private void OnConversionsCompleted(object sender, EventArgs e)
        {
            // The flag is re-read from the service rather than set to false, so it stays true
            // while other conversions are still running.
            IsConversionInProgress = m_videoConversionService.IsConverting;
        }

        private void OnConversionsStarted(object sender, EventArgs e)
        {
            IsConversionInProgress = m_videoConversionService.IsConverting;
        }
        
        /// <summary>
        /// Do the process of canceling the given list of file conversions.
        /// </summary>
        /// <param name="fileConversions">The list of files to cancel.</param>
        public void CancelConversions(IList<IVideoFileConversion> fileConversions)
        {
            // Requires Initialize to have run first. Otherwise the service field is null and this
            // throws.
            m_videoConversionService.CancelConversions(fileConversions);
        }

        /// <summary>
        /// Remove the given list of file conversions.
        /// </summary>
        /// <param name="fileConversions">The list of files to remove.</param>
        public void ClearConversions(List<IVideoFileConversion> fileConversions)
        {
            m_videoConversionService.ClearConversions(fileConversions);
        }

        /// <summary>
        /// Initialize the dialog presenter
        /// </summary>
        /// <param name="videoConversionService">Video Conversion Service.</param>
        public void Initialize(IVideoConversionService videoConversionService)
        {
            // The service must not be null, because IsConverting is read directly. The flag is set
            // before subscribing so it reflects the state at that moment.
            m_videoConversionService = videoConversionService;
            IsConversionInProgress = m_videoConversionService.IsConverting;
            SubscribeVideoConversionService();
        }
        
        /// <summary>
        /// Subscribe to the conversions events.
        /// </summary>
        private void SubscribeVideoConversionService()
        {
            if (m_videoConversionService != null)
            {
                m_videoConversionService.ConversionsCompleted += OnConversionsCompleted;
                m_videoConversionService.ConversionsStarted += OnConversionsStarted;
                m_videoConversionService.ConversionChanged += OnConversionsChanged;
            }
        }

        /// <summary>
        /// Unsubscribe to the conversions events.
        /// </summary>
        private void UnsubscribeVideoConversionService()
        {
            if (m_videoConversionService != null)
            {
                m_videoConversionService.ConversionsCompleted -= OnConversionsCompleted;
                m_videoConversionService.ConversionsStarted -= OnConversionsStarted;
                m_videoConversionService.ConversionChanged -= OnConversionsChanged;
            }
        }
        #endregion Methods
    }
}
