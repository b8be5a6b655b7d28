/*
 * Shows an embedded banner for license and SMA expiration, driven by bindable dependency
 * properties. Initialize stores the workspace and its proxy, reads thresholds from the licensing
 * configuration section, resolves the licensing service once the workspace is initialized, and
 * subscribes to the proxy's log-on, log-off and entity-invalidation events. Those events, and a
 * one-minute dispatcher timer started at log-on, all call UpdateExpirationInfo. That method reads
 * the license from the system configuration and queues Refresh on the control's dispatcher to
 * recompute the flags and day counts. The button handlers close a banner and then show a message
 * box that can open the about page or switch the notification off in the user options, and Dispose
 * detaches from the proxy.
 */
using Lantedor.Sentinel.Resources;
using System;
using System.ComponentModel;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.License;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Configuration.Sections;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Options;
using Action = System.Action;
using Window = System.Windows.Window;
using InitializedEventArgs = Lantedor.Workspace.InitializedEventArgs;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// This class is the embedded version of the license expiration notification.
    /// Call Initialize for it to work.
    /// </summary>
    public partial class LicenseExpirationCtl : UserControl, IDisposable
    {
        /// <summary>
        /// Defaults to false; Refresh sets it to true when fewer than GracePeriod days remain, and
        /// UpdateExpirationInfo clears it when no license is read.
        /// </summary>
        public static readonly DependencyProperty IsGracePeriodProperty =
            DependencyProperty.Register("IsGracePeriod", typeof(bool), typeof(LicenseExpirationCtl), new PropertyMetadata(false));

        /// <summary>
        /// Set by Refresh for a license that has not yet expired but is close to expiry; cleared
        /// when the license banner is closed or no license is read.
        /// </summary>
        public static readonly DependencyProperty IsLicenseAboutToExpireProperty =
            DependencyProperty.Register("IsLicenseAboutToExpire", typeof(bool), typeof(LicenseExpirationCtl));

        /// <summary>
        /// Set by Refresh once the current UTC time is past the license finish date; cleared on
        /// banner close or when no license is read.
        /// </summary>
        public static readonly DependencyProperty IsLicenseExpiredProperty =
            DependencyProperty.Register("IsLicenseExpired", typeof(bool), typeof(LicenseExpirationCtl));

        /// <summary>
        /// Cleared by OnSMAExpirationButtonClose; nothing else in this class assigns it.
        /// </summary>
        public static readonly DependencyProperty IsSMAAboutToExpireProperty =
            DependencyProperty.Register("IsSMAAboutToExpire", typeof(bool), typeof(LicenseExpirationCtl));

        /// <summary>
        /// Cleared by OnSMAExpirationButtonClose together with IsSMAAboutToExpire.
        /// </summary>
        public static readonly DependencyProperty IsSMAExpiredProperty =
            DependencyProperty.Register("IsSMAExpired", typeof(bool), typeof(LicenseExpirationCtl));

        /// <summary>
        /// Refresh updates this only in the about-to-expire branch; in every other case it keeps
        /// its previous value.
        /// </summary>
        public static readonly DependencyProperty NumberOfDaysBeforeLicenseExpirationProperty =
            DependencyProperty.Register("NumberOfDaysBeforeLicenseExpiration", typeof(int), typeof(LicenseExpirationCtl));

        /// <summary>
        /// The SMA-expired message shows this value negated, so a stored -5 is shown as 5.
        /// </summary>
        public static readonly DependencyProperty NumberOfDaysBeforeSMAExpirationProperty =
            DependencyProperty.Register("NumberOfDaysBeforeSMAExpiration", typeof(int), typeof(LicenseExpirationCtl));

        /// <summary>
        /// Defaults to true, has a private setter, and is overwritten from the licensing section in
        /// Initialize when that section exists.
        /// </summary>
        public static readonly DependencyProperty ShowNotificationsProperty =
            DependencyProperty.Register("ShowNotifications", typeof(bool), typeof(LicenseExpirationCtl), new PropertyMetadata(true));

        /// <summary>
        /// Its interval and Tick handler are set in Initialize; it is started on proxy log-on and
        /// stopped on log-off.
        /// </summary>
        private readonly DispatcherTimer m_licenseExpirationTimer = new DispatcherTimer();

        private IDatastoreProxy m_proxy;
        private IWorkspace m_workspace;
        private ILicensingService m_licensingService;
        /// <summary>
        /// Reset to null at the start of every UpdateExpirationInfo call and read later by the
        /// action queued on the dispatcher.
        /// </summary>
        private TLicenseInfo m_license;
        /// <summary>
        /// Set when the user closes the license banner. Cleared on log-off and whenever Refresh
        /// finds the license within the grace period.
        /// </summary>
        private bool m_isLicenseCheckDismiss;
        /// <summary>
        /// Set when the user closes the SMA banner. UpdateExpirationInfo stops reading the license
        /// only when this flag and the license flag are both set.
        /// </summary>
        private bool m_isSMACheckDismiss;

        /// <summary>
        /// Refresh compares it with the remaining days; only the constructor assigns it (7).
        /// </summary>
        public int GracePeriod { get; private set; }

        public bool IsGracePeriod
        {
            get => (bool) GetValue(IsGracePeriodProperty);
            set => SetValue(IsGracePeriodProperty, value);
        }

        public bool IsLicenseAboutToExpire
        {
            get => (bool) GetValue(IsLicenseAboutToExpireProperty);
            set => SetValue(IsLicenseAboutToExpireProperty, value);
        }

        public bool IsLicenseExpired
        {
            get => (bool) GetValue(IsLicenseExpiredProperty);
            set => SetValue(IsLicenseExpiredProperty, value);
        }

        public bool IsSMAAboutToExpire
        {
            get => (bool) GetValue(IsSMAAboutToExpireProperty);
            set => SetValue(IsSMAAboutToExpireProperty, value);
        }

        public bool IsSMAExpired
        {
            get => (bool) GetValue(IsSMAExpiredProperty);
            set => SetValue(IsSMAExpiredProperty, value);
        }

        public int NumberOfDaysBeforeLicenseExpiration
        {
            get => (int) GetValue(NumberOfDaysBeforeLicenseExpirationProperty);
            set => SetValue(NumberOfDaysBeforeLicenseExpirationProperty, value);
        }

        public int NumberOfDaysBeforeSMAExpiration
        {
            get => (int) GetValue(NumberOfDaysBeforeSMAExpirationProperty);

            set => SetValue(NumberOfDaysBeforeSMAExpirationProperty, value);
        }

        /// <summary>
        /// Defaults to 14 and is replaced by the configured value when the licensing section
        /// exists.
        /// </summary>
        public int LicenseExpirationThreshold { get; private set; }

        public bool ShowNotifications
        {
            get => (bool) GetValue(ShowNotificationsProperty);
            private set => SetValue(ShowNotificationsProperty, value);
        }

        /// <summary>
        /// The three SMA settings below also start with constructor defaults and are replaced from
        /// the licensing section in Initialize when it exists.
        /// </summary>
        public int SmaExpirationThreshold { get; private set; }
        public int IgnoreSmaExpirationThreshold { get; private set; }
        public bool SmaFallbackOnLicense { get; private set; }

        /// <summary>
        /// The defaults set here survive only if ApplicationSettings has no licensing section when
        /// Initialize runs.
        /// </summary>
        public LicenseExpirationCtl()
        {
            InitializeComponent();

            GracePeriod = 7;
            LicenseExpirationThreshold = 14;
            SmaExpirationThreshold = 30;
            IgnoreSmaExpirationThreshold = 180;
            SmaFallbackOnLicense = true;
            ShowNotifications = true;
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            // Detaches the three proxy handlers added by SubscribeProxy; it does nothing if
            // Initialize never set a proxy.
            UnsubscribeProxy();
        }

        #region Private Methods

        /// <summary>
        /// Closes the banner before showing the dialog. Afterwards, the primary button opens the
        /// about page, and a checked box turns the notification off permanently; both can happen
        /// from the same dialog.
        /// </summary>
        private void OnButtonLicenseAboutToExpireClick(object sender, RoutedEventArgs e)
        {
            OnLicenseExpirationButtonClose(this, e);

            // string.Format inserts the remaining day count computed by Refresh into the localized
            // message.
            EmoMessageBoxResult result = EmoMessageBox.Show(
                TLanguage.GetString(11022),
                string.Format(TLanguage.GetString(11025), NumberOfDaysBeforeLicenseExpiration),
                TLanguage.GetString(19), TLanguage.GetString(11032), null, TLanguage.GetString(11036),
                EmoMessageBoxImage.Warning, EmoMessageBoxInput.CheckBox);

            if (result.Input == EmoMessageBoxInput.Primary)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableLicenseExpirationNotification();
            }
        }

        /// <summary>
        /// Same flow as the about-to-expire case, but the message has no day count and uses the
        /// critical icon.
        /// </summary>
        private void OnButtonLicenseExpiredClick(object sender, RoutedEventArgs e)
        {
            OnLicenseExpirationButtonClose(this, e);

            EmoMessageBoxResult result = EmoMessageBox.Show(
                TLanguage.GetString(11022),
                TLanguage.GetString(11026),
                TLanguage.GetString(19), TLanguage.GetString(11032), null, TLanguage.GetString(11036),
                EmoMessageBoxImage.Critical, EmoMessageBoxInput.CheckBox);

            if (result.Input == EmoMessageBoxInput.Primary)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableLicenseExpirationNotification();
            }
        }

        /// <summary>
        /// SMA counterpart of the license handlers: it closes the SMA banner, and the optional
        /// checkbox disables the SMA notification instead of the license one.
        /// </summary>
        private void OnButtonSMAAboutToExpireClick(object sender, RoutedEventArgs e)
        {
            OnSMAExpirationButtonClose(this, e);

            EmoMessageBoxResult result = EmoMessageBox.Show(
                TLanguage.GetString(11027),
                string.Format(TLanguage.GetString(11030), NumberOfDaysBeforeSMAExpiration),
                TLanguage.GetString(19), TLanguage.GetString(11032), null, TLanguage.GetString(11036),
                EmoMessageBoxImage.Error, EmoMessageBoxInput.CheckBox);

            if (result.Input == EmoMessageBoxInput.Primary)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableSMAExpirationNotification();
            }
        }

        private void OnButtonSMAExpiredClick(object sender, RoutedEventArgs e)
        {
            OnSMAExpirationButtonClose(this, e);

            // Negating the count turns days past expiry into a positive number for the message,
            // e.g. -3 becomes 3.
            EmoMessageBoxResult result = EmoMessageBox.Show(
                TLanguage.GetString(11027),
                string.Format(TLanguage.GetString(11031), NumberOfDaysBeforeSMAExpiration * -1),
                TLanguage.GetString(19), TLanguage.GetString(11032), null, TLanguage.GetString(11036),
                EmoMessageBoxImage.Error, EmoMessageBoxInput.CheckBox);

            if (result.Input == EmoMessageBoxInput.Primary)
            {
                OpenLicensePage();
            }

            if (result.IsOptionalChecked)
            {
                DisableSMAExpirationNotification();
            }
        }

        /// <summary>
        /// Hides both license banners. The dismiss flag stays set until log-off or until Refresh
        /// finds the license in the grace period.
        /// </summary>
        private void OnLicenseExpirationButtonClose(object sender, RoutedEventArgs routedEventArgs)
        {
            m_isLicenseCheckDismiss = true;
            IsLicenseExpired = false;
            IsLicenseAboutToExpire = false;
        }

        /// <summary>
        /// Fires once a minute while logged on, so the banner state follows the passing of time
        /// without other events.
        /// </summary>
        private void OnLicenseExpirationTimerTick(object sender, EventArgs e)
        {
            UpdateExpirationInfo();
        }

        private void OnProxyLoggedOn(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs e)
        {
            // Starts the timer and refreshes at once, so the banner does not wait for the first
            // one-minute tick.
            StartLicenseExpirationTimer();
            UpdateExpirationInfo();
        }

        private void OnProxyLoggedOff(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs e)
        {
            // Clearing the dismiss flag means the next session shows the license banner again even
            // if it was closed.
            m_isLicenseCheckDismiss = false;

            StopLicenseExpirationTimer();
            UpdateExpirationInfo();
        }

        /// <summary>
        /// Reacts only to updates of the system configuration entity that carry the License flag.
        /// The break limits it to one refresh per event even when several updates match.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            foreach (EventUpdateData update in e.Updates)
            {
                if (Guids.SystemConfiguration.Equals(update.EntityGuid))
                {
                    if (update.IsFlagSet(ValidFlags.License))
                    {
                        UpdateExpirationInfo();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Hides both SMA banners. The dismiss flag set here is not reset anywhere in this class.
        /// </summary>
        private void OnSMAExpirationButtonClose(object sender, RoutedEventArgs routedEventArgs)
        {
            m_isSMACheckDismiss = true;
            IsSMAExpired = false;
            IsSMAAboutToExpire = false;
        }

        /// <summary>
        /// Called either from the workspace's Initialized event, or directly with null arguments
        /// when the workspace is already initialized.
        /// </summary>
        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            m_licensingService = m_workspace.Services.Get<ILicensingService>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Must run before the control does anything: UpdateExpirationInfo dereferences m_proxy
        /// directly, and the button handlers use m_workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            m_proxy = workspace.Proxy;
            m_licenseExpirationTimer.Interval = TimeSpan.FromMinutes(1);
            m_licenseExpirationTimer.Tick += OnLicenseExpirationTimerTick;
            // If the section is null, the defaults from the constructor are kept.
            LicensingSection licensing = ApplicationSettings.ConfigTool.Settings.Licensing;
            if (licensing != null)
            {
                LicenseExpirationThreshold = licensing.LicenseExpirationThreshold;
                SmaExpirationThreshold = licensing.SmaExpirationThreshold;
                IgnoreSmaExpirationThreshold = licensing.IgnoreSmaExpirationThreshold;
                SmaFallbackOnLicense = licensing.SmaFallbackOnLicense;
                ShowNotifications = licensing.ShowNotifications;
            }
            // Defers service lookup until the workspace reports it is initialized, otherwise
            // resolves it immediately.
            if (!m_workspace.IsInitialized)
            {
                m_workspace.Initialized += OnWorkspaceInitialized;
            }
            else
            {
                OnWorkspaceInitialized(this, null);
            }
            SubscribeProxy();
        }

        /// <summary>
        /// Writes false to the user-interaction option, then asks the entity manager to update the
        /// datastore when a proxy exists. If the options extension is missing, nothing changes.
        /// </summary>
        private void DisableLicenseExpirationNotification()
        {
            IOptionsExtension userInteractionOptions = m_workspace.Options["UserInteraction"];
            if (userInteractionOptions != null)
            {
                userInteractionOptions["ShowLicenseExpirationNotification"] = false;
                if (m_proxy != null)
                {
                    m_proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// Same as DisableLicenseExpirationNotification, but for the SMA option key.
        /// </summary>
        private void DisableSMAExpirationNotification()
        {
            IOptionsExtension userInteractionOptions = m_workspace.Options["UserInteraction"];
            if (userInteractionOptions != null)
            {
                userInteractionOptions["ShowSMAExpirationNotification"] = false;
                if (m_proxy != null)
                {
                    m_proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// Opens the about display through the workspace command manager; it does nothing before
        /// Initialize has set the workspace.
        /// </summary>
        private void OpenLicensePage()
        {
            if (m_workspace != null)
            {
                m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DisplayAbout);
            }
        }

        /// <summary>
        /// Recomputes the license flags from the finish date against the current UTC time. Example:
        /// with 10 days left, grace is false (10 &lt; 7 fails), about-to-expire is true and the
        /// count becomes 10; with 5.5 days left, grace is true and the count becomes 5.
        /// </summary>
        private void Refresh(TLicenseInfo license)
        {
            bool isLicenseAboutToExpire = false;
            bool isLicenseExpired = false;
            int numberOfDaysBeforeLicenseExpiration = NumberOfDaysBeforeLicenseExpiration;

            DateTime now = DateTime.UtcNow;
            DateTime expirationDate = license.dateFinish;

            TimeSpan delta = expirationDate - now;

            // TotalDays is negative once expired, so an expired license also counts as being in
            // the grace period.
            IsGracePeriod = delta.TotalDays < GracePeriod;

            if (IsGracePeriod)
            {
                // Clearing the license dismiss flag inside the grace window makes
                // UpdateExpirationInfo keep reading the license even after both banners were
                // closed.
                m_isLicenseCheckDismiss = false;
            }
            // The expired branch leaves the day count at its previous value, and the 14-day window
            // below is checked only while the license is still valid.
            if (now > expirationDate)
            {
                isLicenseExpired = true;
            }
            else if (delta < TimeSpan.FromDays(14))
            {
                isLicenseAboutToExpire = true;
                // The cast truncates toward zero, so 13.9 days shows as 13.
                numberOfDaysBeforeLicenseExpiration = (int)delta.TotalDays;
            }

            // The flags are assigned together only after both are computed, so the branches above
            // never leave one banner set from an earlier call.
            IsLicenseAboutToExpire = isLicenseAboutToExpire;
            IsLicenseExpired = isLicenseExpired;
            NumberOfDaysBeforeLicenseExpiration = numberOfDaysBeforeLicenseExpiration;
        }

        private void StartLicenseExpirationTimer()
        {
            m_licenseExpirationTimer.Start();
        }

        private void StopLicenseExpirationTimer()
        {
            m_licenseExpirationTimer.Stop();
        }

        private void SubscribeProxy()
        {
            if (m_proxy != null)
            {
                m_proxy.LoggedOn += OnProxyLoggedOn;
                m_proxy.LoggedOff += OnProxyLoggedOff;
                m_proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (m_proxy != null)
            {
                m_proxy.LoggedOn -= OnProxyLoggedOn;
                m_proxy.LoggedOff -= OnProxyLoggedOff;
                m_proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Reads the license only when at least one banner is not dismissed and the proxy reports a
        /// logged-on administrator. Otherwise m_license stays null and the queued action clears the
        /// three license flags, leaving the SMA flags and day counts as they are.
        /// </summary>
        private void UpdateExpirationInfo()
        {
            // Clearing first ensures a skipped or failed read never reuses a license from an
            // earlier call.
            m_license = null;

            if ((!m_isLicenseCheckDismiss || !m_isSMACheckDismiss) && m_proxy.IsLoggedOn && m_proxy.IsAdministrator)
            {
                IBOSystemConfiguration systemConfiguration = m_proxy.EntityManager.SystemConfiguration;
                if (systemConfiguration != null)
                {
                    m_license = systemConfiguration.License;
                }
            }

            Action action = () =>
            {
                if (m_license != null)
                {
                    Refresh(m_license);
                }
                else
                {
                    IsGracePeriod = false;
                    IsLicenseAboutToExpire = false;
                    IsLicenseExpired = false;
                }
            };
            // BeginInvoke queues the update so the dependency properties are set on the control's
            // dispatcher. The method returns before Refresh runs.
            Dispatcher.BeginInvoke(action);
        }
        #endregion
    }
}
