/*
 * Provides the editor for a block/unblock video action: the user picks a camera in an entity
 * browser, chooses whether to block or unblock, and sets timing through an embedded video blocking
 * control. Initialize must run first, because it configures the browser and subscribes to it
 * before UpdateAction loads the action. The two dependency properties mirror the action's
 * IsUnblocking and Recipient, and their change callbacks write back into m_action and raise
 * OnModified. Camera selection flows both ways between the browser and SelectedCamera, and each
 * camera change refreshes the user's blocking security level, which IsStateValid checks.
 */
namespace Lantedor.VideoSurveillance.Module.Controls.Actions
{
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Actions;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Actions;
    using Lantedor.Synergis.Routables.Actions.VideoManagement;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using System;
    using System.Windows;
    using Lantedor.Epsilon.ModuleVideo.Controls;
    using Action = Lantedor.Synergis.Routables.Actions.Action;

    [ActionControl(ActionType.BlockUnblockVideo, ActionUsage.Standard)]
    public partial class ActionBlockUnblockVideoCtl : ActionConfigCtlBase
    {
        #region Data members

        /// <summary>
        /// WPF invokes the callback only when the value actually changes, so loading an action
        /// whose flag is false into a fresh control does not call OnIsUnblockingChanged.
        /// </summary>
        public static readonly DependencyProperty IsUnblockingProperty = DependencyProperty.Register("IsUnblocking", typeof(Boolean), typeof(ActionBlockUnblockVideoCtl), new PropertyMetadata(false, OnPropertyIsUnblockingChanged));
        /// <summary>
        /// Starts at Guid.Empty; its callback pushes the camera into the browser and the action and
        /// refreshes UserLevel.
        /// </summary>
        public static readonly DependencyProperty SelectedCameraProperty = DependencyProperty.Register("SelectedCamera", typeof(Guid), typeof(ActionBlockUnblockVideoCtl), new PropertyMetadata(Guid.Empty, OnPropertySelectedCameraChanged));
        /// <summary>
        /// Null until UpdateAction receives a BlockUnblockVideoAction; the two property change
        /// handlers assume it is set, so the properties must not change before then.
        /// </summary>
        private BlockUnblockVideoAction m_action;

        #endregion

        #region Constructors / Destructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ActionBlockUnblockVideoCtl()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            // Must run while m_entityBrowser is still assigned, because UnsubscribeEntityBrowser
            // does nothing once the field is null.
            UnsubscribeEntityBrowser();

            if (m_entityBrowser != null)
            {
                m_entityBrowser.Dispose();
                m_entityBrowser = null;
            }

            base.Dispose();
        }

        #endregion

        #region Layer-supertype overridden methods

        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Action action, ActionUsage actionUsage)
        {
            base.Initialize(workspace, action, actionUsage);

            // The browser is set up and subscribed before UpdateAction assigns SelectedCamera, so
            // the camera callback can select that camera in the browser.
            InitializeEntityBrowser(workspace);
            UpdateAction(action);
        }

        public override void UpdateAction(Action action)
        {
            base.UpdateAction(action);

            // If the action is of another type, m_action becomes null and the block below leaves
            // the control's values unchanged.
            m_action = action as BlockUnblockVideoAction;
            var videoService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IVideoService>();

            if (m_action != null && videoService != null)
            {
                // These assignments can fire the change callbacks, which write the same values
                // back and call OnModified during loading.
                IsUnblocking = m_action.IsUnblocking;
                SelectedCamera = m_action.Recipient;
                // Set here as well because the SelectedCamera callback does not run when the
                // camera is unchanged, which would otherwise leave UserLevel stale.
                m_action.UserLevel = (int) videoService.GetUserBlockingSecurityLevel(SelectedCamera);
                m_videoBlockingCtl.Initialize(Workspace, m_action.StartTime, m_action.EndTime, m_action.Duration, m_action.BlockingLevel, m_action.UserLevel, SelectedCamera);
            }
        }

        #endregion

        #region Members specific to this class

        #region Properties

        /// <summary>
        /// Does this action unblock video?
        /// </summary>
        public bool IsUnblocking
        {
            get { return (bool)GetValue(IsUnblockingProperty); }
            set { SetValue(IsUnblockingProperty, value); }
        }

        /// <summary>
        /// The guid of the selected camera.
        /// </summary>
        public Guid SelectedCamera
        {
            get { return (Guid)GetValue(SelectedCameraProperty); }
            set { SetValue(SelectedCameraProperty, value); }
        }

        /// <summary>
        /// Are the content of the control currently valid?
        /// </summary>
        public override bool IsStateValid
        {
            get
            {
                // Wildcard mode is always valid; otherwise a proxy, a non-empty camera that
                // resolves to a native camera, and a UserLevel below 254 are all required, so
                // level 253 passes and 254 fails.
                bool isStateValid = false;

                if (SupportsWildcard)
                {
                    isStateValid = true;
                }
                else
                {
                    if (Proxy != null)
                    {
                        if (SelectedCamera != Guid.Empty)
                        {
                            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(SelectedCamera);

                            if (camera != null && camera.IsNative)
                            {
                                isStateValid = m_action.UserLevel < 254;
                            }
                        }
                    }
                }

                return isStateValid;
            }
        }

        #endregion

        #region Change callbacks (To avoid binding on native dependency properties)

        /// <summary>
        /// Static dependency property callbacks forward to the instance so the per-control logic
        /// can reach m_action.
        /// </summary>
        private static void OnPropertyIsUnblockingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as ActionBlockUnblockVideoCtl;

            if (ctl != null)
            {
                ctl.OnIsUnblockingChanged();
            }
        }

        private static void OnPropertySelectedCameraChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as ActionBlockUnblockVideoCtl;

            if (ctl != null)
            {
                ctl.OnSelectedCameraChanged();
            }
        }

        #endregion

        #region Event Handlers

        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            // The equality check stops a loop: setting SelectedCamera fires
            // OnSelectedCameraChanged, which would otherwise call SelectEntity on the browser
            // again.
            if (m_entityBrowser != null && SelectedCamera != m_entityBrowser.SelectedEntity)
            {
                SelectedCamera = m_entityBrowser.SelectedEntity;
            }
        }

        private void OnIsUnblockingChanged()
        {
            m_action.IsUnblocking = IsUnblocking;
            OnModified();
        }

        private void OnSelectedCameraChanged()
        {
            // The same guard in the opposite direction, so a selection that came from the browser
            // is not sent back to it.
            if (m_entityBrowser != null && SelectedCamera != m_entityBrowser.SelectedEntity)
            {
                m_entityBrowser.SelectEntity(SelectedCamera);
            }

            m_action.Recipient = SelectedCamera;
            var videoService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IVideoService>();
            if (videoService != null)
            {
                // If no video service is available, UserLevel keeps the level computed for the
                // previous camera.
                m_action.UserLevel = (int) videoService.GetUserBlockingSecurityLevel(SelectedCamera);
            }
            OnModified();
        }

        private void OnVideoBlockingCtlModified(object sender, EventArgs e)
        {
            if (m_action != null)
            {
                m_action.BlockingLevel = m_videoBlockingCtl.BlockingLevel;
                m_action.StartTime = m_videoBlockingCtl.StartTime;
                // Only one of EndTime and Duration carries meaning: Absolute keeps the end time
                // with zero duration, Relative stores DateTime.MinValue with the duration, and
                // Infinite stores DateTime.MaxValue with zero duration; any other value leaves
                // both fields as they were.
                switch (m_videoBlockingCtl.EndTimeType)
                {
                    case EndTimeType.Absolute:
                        m_action.EndTime = m_videoBlockingCtl.EndTime;
                        m_action.Duration = TimeSpan.Zero;
                        break;
                    case EndTimeType.Relative:
                        m_action.EndTime = DateTime.MinValue;
                        m_action.Duration = m_videoBlockingCtl.Duration;
                        break;
                    case EndTimeType.Infinite:
                        m_action.EndTime = DateTime.MaxValue;
                        m_action.Duration = TimeSpan.Zero;
                        break;
                }
            }
            // Raised even when m_action is null, so listeners are notified of every change in the
            // sub-control.
            OnModified();
        }

        #endregion

        #region Others

        private void InitializeEntityBrowser(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            m_entityBrowser.Initialize(workspace);

            // In wildcard mode an empty Guid becomes a valid selection, shown with a message from
            // the string table.
            if (SupportsWildcard)
            {
                m_entityBrowser.IsEmptyGuidAllowed = true;
                m_entityBrowser.EmptySelectionMessage = TLanguage.GetString(345);
            }

            m_entityBrowser.ViewType = typeof(EntityBrowserLogicalView);
            // Clearing both lists before adding Camera means only cameras are listed and
            // selectable, whatever types the browser held before.
            m_entityBrowser.EntityTypes.Clear();
            m_entityBrowser.SelectableEntityTypes.Clear();
            m_entityBrowser.EntityTypes.Add(EntityType.Camera);
            m_entityBrowser.SelectableEntityTypes.Add(EntityType.Camera);
            m_entityBrowser.AllowSynchronizedEntities = true;

            // Refresh runs after all settings are applied, and the subscription comes last so that
            // setup does not trigger the selection handler.
            m_entityBrowser.Refresh();

            SubscribeEntityBrowser();
        }

        #region Subscriptions

        private void SubscribeEntityBrowser()
        {
            // Both subscription helpers check for null, so they can run after Dispose has released
            // the browser.
            if (m_entityBrowser != null)
            {
                m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
            }
        }

        private void UnsubscribeEntityBrowser()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
