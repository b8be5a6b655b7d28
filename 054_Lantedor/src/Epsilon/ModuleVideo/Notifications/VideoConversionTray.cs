/*
 * Notification tray that summarizes the conversions held by the workspace's video conversion
 * service. Once the workspace is initialized, the tray fetches the service and subscribes to
 * ConversionChanged. Each event recomputes the pending count, the warning flag and the success
 * flag from scratch over FileConversions, then refreshes visibility. Dispose removes the handler
 * again. The tray's view is created on demand and receives the tray itself. The conversion dialog
 * can be opened through the service.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Services;
using Lantedor.Platform.Windows.Controls.Notifications;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.Notifications
{
    /// <summary>
    /// Notification tray for video conversion
    /// </summary>
    public sealed class VideoConversionTray : NotificationTrayBase
    {
        #region Overridden Properties
        /// <summary>
        /// The tray has something to show when there is a warning or a success, or when the base
        /// class reports notifications.
        /// </summary>
        public override bool HasNotifications => HasWarning || IsSuccessful || base.HasNotifications;

        public override string Name => TLanguage.GetString(TID.Video_ConversionNotificationToolTip);

        public override bool ShowIfUserNotLoggedOn => true;

        public override Guid UniqueId => new Guid("{3853EE76-3ECE-4D77-9C82-42B5BF8BE263}");

        #endregion

        #region Dependency Properties
        public bool HasWarning
        {
            get => (bool)GetValue(ShowWarningProperty);
            set => SetValue(ShowWarningProperty, value);
        }

        public bool IsSuccessful
        {
            get => (bool)GetValue(IsSuccessfulProperty);
            set => SetValue(IsSuccessfulProperty, value);
        }

        public static readonly DependencyProperty ShowWarningProperty =
            DependencyProperty.Register(nameof(HasWarning), typeof(bool), typeof(VideoConversionTray));

        public static readonly DependencyProperty IsSuccessfulProperty =
            DependencyProperty.Register(nameof(IsSuccessful), typeof(bool), typeof(VideoConversionTray));

        #endregion

        #region Public Override Methods

        public override void Dispose()
        {
            base.Dispose();
            UnsubscribeServices();
        }
        protected override void OnWorkspaceInitialized(InitializedEventArgs e)
        {
            base.OnWorkspaceInitialized(e);

            // Without a workspace the service stays null and no handler is attached. The other
            // methods all check for a null service.
            if (Workspace != null)
            {
                m_videoConversionService = Workspace.Services.Get<IVideoConversionService>();
                SubscribeServices();
            }
        }

        #endregion

        #region Private Methods

        private void OnConversionChanged(object sender, EventArgs e)
        {
            // All state is cleared first so that flags from earlier events cannot persist once
            // those conversions change or leave the list.
            HasWarning = false;
            IsSuccessful = false;
            NotificationsCount = 0;
            var hasSomethingToTell = false;

            if (m_videoConversionService != null && m_videoConversionService.FileConversions.Count != 0)
            {
                foreach (IVideoFileConversion conversion in m_videoConversionService.FileConversions)
                {
                    // Conversions that are converting or waiting both count as pending. For
                    // example, two Converting and one WaitingToConvert give a count of 3.
                    if ((conversion.State == VideoConversionState.Converting) || (conversion.State == VideoConversionState.WaitingToConvert))
                    {
                        NotificationsCount++;
                    }

                    // A conversion error or a delete error raises the warning but adds nothing to
                    // the count.
                    if ((conversion.State == VideoConversionState.ConvertingError) || (conversion.State == VideoConversionState.ErrorWhileDeleting))
                    {
                        hasSomethingToTell = true;
                        HasWarning = true;
                    }
                }

                // Success needs a non-empty list with nothing pending and nothing failed. With an
                // empty list or no service, all three values stay cleared.
                if ((NotificationsCount == 0) && (!hasSomethingToTell))
                {
                    IsSuccessful = true;
                }
            }

            // This runs on every event, including when nothing was found, so the cleared state is
            // applied too.
            RefreshVisibility();
        }

        /// <summary>
        /// Should be called from the UI thread.
        /// </summary>
        public void ShowVideoConversionDialog()
        {
            // Nothing happens until workspace initialization has supplied the service.
            if (m_videoConversionService != null)
            {
                m_videoConversionService.ShowConversionDialog();
            }
        }

        protected override UIElement CreateView()
        {
            var view = new VideoConversionTrayView();
            view.Initialize(this);
            return view;
        }

        private void SubscribeServices()
        {
            if (m_videoConversionService != null)
            {
                // Each call adds another handler, so this is called only once, after the service
                // is fetched.
                m_videoConversionService.ConversionChanged += OnConversionChanged;
            }
        }

        private void UnsubscribeServices()
        {
            if (m_videoConversionService != null)
            {
                // Removing the handler stops the service from holding a reference back to this
                // tray.
                m_videoConversionService.ConversionChanged -= OnConversionChanged;
            }
        }

        #endregion

        #region Fields
        private IVideoConversionService m_videoConversionService;
        #endregion
    }
}
