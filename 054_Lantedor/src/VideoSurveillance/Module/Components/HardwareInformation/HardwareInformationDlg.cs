/*
 * Shows a WPF dialog of the machine's hardware: CPU name, OS type, video adapters with their
 * monitors, and live CPU, memory, network and GPU load. Initialize wires it up: it subscribes to
 * the CPU, memory and network watchers, starts a one-second timer, reads CPU and OS names through
 * WMI, fills the static hardware list from the media player's hardware service and selects its
 * first entry, which rebuilds the monitor list through Win32 display enumeration. Watcher events
 * and timer ticks are handled by posting their results to the dispatcher, so the dependency
 * properties are set on the window's thread. The timer callback suspends its timer under a shared
 * lock while it works and re-arms it afterward, and Dispose stops and nulls the timer under the
 * same lock so a callback already running cannot restart it.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Net;
using Lantedor.Diagnostics.Performance;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media;
using Lantedor.Platform.Windows.Controls;
using Lantedor.RuntimeResourceFactory;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Module;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Definitions;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Module.Properties;
using Lantedor.VideoSurveillance.Resources;
using Lantedor.Workspace;
using Lantedor.Workspace.Components.Generic.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Lantedor.VideoSurveillance.Module.Components.HardwareInformation
{
    using HardwareInformation = Lantedor.VideoSurveillance.Common.Definitions.HardwareInformation;

    /// <summary>
    /// Interaction logic for HardwareInformationDlg.xaml
    /// </summary>
    public partial class HardwareInformationDlg : WorkspaceWindow
    {
        /// <summary>Identifies the CpuName dependency property.</summary>
        public static readonly DependencyProperty CpuNameProperty = DependencyProperty.Register(nameof(CpuName), typeof(string), typeof(HardwareInformationDlg), new PropertyMetadata(string.Empty));

        /// <summary>Identifies the CpuUsage dependency property.</summary>
        public static readonly DependencyProperty CpuUsageProperty = DependencyProperty.Register(nameof(CpuUsage), typeof(int), typeof(HardwareInformationDlg), new PropertyMetadata(0));

        /// <summary>Identifies the GpuUsage dependency property.</summary>
        public static readonly DependencyProperty GpuUsageProperty = DependencyProperty.Register(nameof(GpuUsage), typeof(int), typeof(HardwareInformationDlg), new PropertyMetadata(0));

        /// <summary>Identifies the HardwareCount dependency property.</summary>
        public static readonly DependencyProperty HardwareCountProperty = DependencyProperty.Register(nameof(HardwareCount), typeof(int), typeof(HardwareInformationDlg));

        /// <summary>Identifies the IsGpuAvailable dependency property.</summary>
        public static readonly DependencyProperty IsGpuAvailableProperty = DependencyProperty.Register(nameof(IsGpuAvailable), typeof(bool), typeof(HardwareInformationDlg), new PropertyMetadata(false));

        /// <summary>Identifies the IsHardwareAccelerationSupported dependency property.</summary>
        public static readonly DependencyProperty IsHardwareAccelerationSupportedProperty = DependencyProperty.Register(nameof(IsHardwareAccelerationSupported), typeof(bool), typeof(HardwareInformationDlg), new PropertyMetadata(false));

        /// <summary>Identifies the IsNetworkInformationAvailable dependency property.</summary>
        public static readonly DependencyProperty IsNetworkInformationAvailableProperty = DependencyProperty.Register(nameof(IsNetworkInformationAvailable), typeof(bool), typeof(HardwareInformationDlg), new PropertyMetadata(true));

        /// <summary>Identifies the IsRemoteSession dependency property.</summary>
        public static readonly DependencyProperty IsRemoteSessionProperty = DependencyProperty.Register(nameof(IsRemoteSession), typeof(bool), typeof(HardwareInformationDlg), new PropertyMetadata(false));

        /// <summary>Identifies the IsVideoBenchmarkTestRequired dependency property.</summary>
        public static readonly DependencyProperty IsVideoBenchmarkTestRequiredProperty = DependencyProperty.Register(nameof(IsVideoBenchmarkTestRequired), typeof(bool), typeof(HardwareInformationDlg), new PropertyMetadata(false));

        /// <summary>Identifies the MemoryTotal dependency property.</summary>
        public static readonly DependencyProperty MemoryTotalProperty = DependencyProperty.Register(nameof(MemoryTotal), typeof(double), typeof(HardwareInformationDlg), new PropertyMetadata(0d));

        /// <summary>Identifies the MemoryUsed dependency property.</summary>
        public static readonly DependencyProperty MemoryUsedProperty = DependencyProperty.Register(nameof(MemoryUsed), typeof(double), typeof(HardwareInformationDlg), new PropertyMetadata(0d));

        /// <summary>Identifies the MemoryUsage dependency property.</summary>
        public static readonly DependencyProperty MemoryUsageProperty = DependencyProperty.Register(nameof(MemoryUsage), typeof(int), typeof(HardwareInformationDlg), new PropertyMetadata(0));

        /// <summary>Identifies the NetworkCard dependency property.</summary>
        public static readonly DependencyProperty NetworkCardProperty = DependencyProperty.Register(nameof(NetworkCard), typeof(string), typeof(HardwareInformationDlg), new PropertyMetadata(""));

        /// <summary>Identifies the NetworkReceive dependency property.</summary>
        public static readonly DependencyProperty NetworkReceiveProperty = DependencyProperty.Register(nameof(NetworkReceive), typeof(int), typeof(HardwareInformationDlg), new PropertyMetadata(0));

        /// <summary>Identifies the NetworkSend dependency property.</summary>
        public static readonly DependencyProperty NetworkSendProperty = DependencyProperty.Register(nameof(NetworkSend), typeof(int), typeof(HardwareInformationDlg), new PropertyMetadata(0));

        /// <summary>Identifies the NetworkUsage dependency property.</summary>
        public static readonly DependencyProperty NetworkUsageProperty = DependencyProperty.Register(nameof(NetworkUsage), typeof(int), typeof(HardwareInformationDlg), new PropertyMetadata(0));

        /// <summary>Identifies the SelectedHardware dependency property.</summary>
        public static readonly DependencyProperty SelectedHardwareProperty = DependencyProperty.Register(nameof(SelectedHardware), typeof(HardwareInformation), typeof(HardwareInformationDlg), new PropertyMetadata(OnSelectedHardwarePropertyChanged));

        /// <summary>Identifies the SpecificInformation dependency property.</summary>
        public static readonly DependencyProperty SpecificInformationProperty = DependencyProperty.Register(nameof(SpecificInformation), typeof(HardwareSpecificInformation), typeof(HardwareInformationDlg));

        /// <summary>Identifies the SystemType dependency property.</summary>
        public static readonly DependencyProperty SystemTypeProperty = DependencyProperty.Register(nameof(SystemType), typeof(string), typeof(HardwareInformationDlg), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Static, so every dialog instance shares one monitor list; OnSelectedHardwareChanged
        /// clears and refills it whenever a non-null hardware entry is selected.
        /// </summary>
        private static readonly ObservableCollection<MonitorDisplay> s_displayNames = new ObservableCollection<MonitorDisplay>();

        /// <summary>
        /// Static list shared by all instances; Initialize clears and refills it from the hardware
        /// service when the session is not a terminal server session, and leaves it untouched
        /// otherwise.
        /// </summary>
        private static readonly ObservableCollection<HardwareInformation> s_hardware = new ObservableCollection<HardwareInformation>();

        /// <summary>
        /// Read-only view over s_displayNames, not a copy, so adds and clears on the backing list
        /// show up here and raise its change notifications.
        /// </summary>
        private static ReadOnlyObservableCollection<MonitorDisplay> m_displayNamesReadOnly = new ReadOnlyObservableCollection<MonitorDisplay>(s_displayNames);

        /// <summary>
        /// Read-only view over s_hardware; the timer callback reads its Count to refresh
        /// HardwareCount.
        /// </summary>
        private static ReadOnlyObservableCollection<HardwareInformation> m_hardwareReadOnly = new ReadOnlyObservableCollection<HardwareInformation>(s_hardware);

        private static readonly ObservableCollection<string> s_networkCards = new ObservableCollection<string>();

        /// <summary>
        /// Used both as the timer's first delay and as its period, so the first tick comes one
        /// second after Initialize.
        /// </summary>
        private static TimeSpan s_timerUsageInterval = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// Static, so one lock serializes timer access across all dialog instances; it guards every
        /// read, change and disposal of m_timerUsage.
        /// </summary>
        private static readonly object s_timerUsageLock = new object();

        /// <summary>
        /// Remote-session state last seen by the timer callback; it lets the callback post the
        /// remote or local UI change only when the state flips rather than on every tick.
        /// </summary>
        private bool m_isRemoteSessionInternal;

        /// <summary>
        /// Timer whose callback runs on a thread-pool thread; null before Initialize and after
        /// Dispose, which the callback checks to stop rearming itself.
        /// </summary>
        private Timer m_timerUsage;

        /// <summary>
        /// Plain-field copy of SelectedHardware so the timer callback can read the selection off
        /// the dispatcher thread, where reading a dependency property would throw.
        /// </summary>
        private HardwareInformation m_selectedHardware;

        /// <summary>
        /// Null when the workspace offers no video service; the benchmark button handler and the
        /// bindings in Initialize check for that.
        /// </summary>
        private IVideoService m_videoService;

        public static ReadOnlyObservableCollection<MonitorDisplay> DisplayNames => m_displayNamesReadOnly;

        public static ReadOnlyObservableCollection<HardwareInformation> Hardware => m_hardwareReadOnly;

        /// <summary>
        /// Gets or sets the cpu name of the system.
        /// </summary>
        public string CpuName
        {
            get { return (string)GetValue(CpuNameProperty); }
            set { SetValue(CpuNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cpu usage of the system.
        /// </summary>
        public int CpuUsage
        {
            get { return (int)GetValue(CpuUsageProperty); }
            set { SetValue(CpuUsageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the gpu usage for the system, in percent.
        /// </summary>
        public int GpuUsage
        {
            get { return (int)GetValue(GpuUsageProperty); }
            set { SetValue(GpuUsageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the hardware count available.
        /// </summary>
        public int HardwareCount
        {
            // HardwareCount is registered without metadata, so it starts at the int default of 0
            // until Initialize or the timer sets it.
            get { return (int)GetValue(HardwareCountProperty); }
            set { SetValue(HardwareCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether GPU is available for the system.
        /// </summary>
        public bool IsGpuAvailable
        {
            get { return (bool)GetValue(IsGpuAvailableProperty); }
            set { SetValue(IsGpuAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the user has the hardware acceleration off, and his hardware is compatible with HWA.
        /// </summary>
        public bool IsHardwareAccelerationSupported
        {
            get { return (bool)GetValue(IsHardwareAccelerationSupportedProperty); }
            set { SetValue(IsHardwareAccelerationSupportedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether network information is available.
        /// </summary>
        public bool IsNetworkInformationAvailable
        {
            // The registered default is true; Initialize overwrites it with the network watcher's
            // own availability flag.
            get { return (bool)GetValue(IsNetworkInformationAvailableProperty); }
            set { SetValue(IsNetworkInformationAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether user hardware is based on terminal server session.
        /// </summary>
        public bool IsRemoteSession
        {
            // Initialize sets this from the terminal server check, and after that only the timer
            // callback changes it, on transitions into and out of a remote session.
            get { return (bool)GetValue(IsRemoteSessionProperty); }
            set { SetValue(IsRemoteSessionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the flag determining if the test is required.
        /// </summary>
        public bool IsVideoBenchmarkTestRequired
        {
            get { return (bool)GetValue(IsVideoBenchmarkTestRequiredProperty); }
            set { SetValue(IsVideoBenchmarkTestRequiredProperty, value); }
        }

        /// <summary>
        /// Gets or sets the memory total in MB.
        /// </summary>
        public double MemoryTotal
        {
            get { return (double)GetValue(MemoryTotalProperty); }
            set { SetValue(MemoryTotalProperty, value); }
        }

        /// <summary>
        /// Gets or sets the memory used in MB.
        /// </summary>
        public double MemoryUsed
        {
            get { return (double)GetValue(MemoryUsedProperty); }
            set { SetValue(MemoryUsedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the memory used percentage.
        /// </summary>
        public int MemoryUsage
        {
            get { return (int)GetValue(MemoryUsageProperty); }
            set { SetValue(MemoryUsageProperty, value); }
        }

        /// <summary>
        /// Gets or set the network card the computer is using.
        /// </summary>
        public string NetworkCard
        {
            get { return (string)GetValue(NetworkCardProperty); }
            set { SetValue(NetworkCardProperty, value); }
        }

        /// <summary>
        /// Gets or sets the received per second for the current network card.
        /// </summary>
        public int NetworkReceive
        {
            get { return (int)GetValue(NetworkReceiveProperty); }
            set { SetValue(NetworkReceiveProperty, value); }
        }

        /// <summary>
        /// Gets or sets the sent per second for the netork card.
        /// </summary>
        public int NetworkSend
        {
            get { return (int)GetValue(NetworkSendProperty); }
            set { SetValue(NetworkSendProperty, value); }
        }

        /// <summary>
        /// Gets or sets the network usage.
        /// </summary>
        public int NetworkUsage
        {
            get { return (int)GetValue(NetworkUsageProperty); }
            set { SetValue(NetworkUsageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the hardware used.
        /// </summary>
        public HardwareInformation SelectedHardware
        {
            // Setting this runs OnSelectedHardwarePropertyChanged, which copies the value to
            // m_selectedHardware and rebuilds the monitor list.
            get { return (HardwareInformation)GetValue(SelectedHardwareProperty); }
            set { SetValue(SelectedHardwareProperty, value); }
        }

        /// <summary>
        /// Gets or sets the specific hardware information.
        /// </summary>
        public HardwareSpecificInformation SpecificInformation
        {
            // Refreshed by OnIsVisibleChanged and by each timer tick, and cleared to null when the
            // timer sees a remote session.
            get { return (HardwareSpecificInformation)GetValue(SpecificInformationProperty); }
            set { SetValue(SpecificInformationProperty, value); }
        }

        /// <summary>
        /// Gets or sets type of OS in use (x64 or x86).
        /// </summary>
        public string SystemType
        {
            get { return (string)GetValue(SystemTypeProperty); }
            set { SetValue(SystemTypeProperty, value); }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public HardwareInformationDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base class is disposed first; the timer is then stopped under the lock so a callback
        /// that starts afterward sees null and returns at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                m_selectedHardware = null;
                lock (s_timerUsageLock)
                {
                    if (m_timerUsage != null)
                    {
                        // Cancelling the due time and period first keeps the timer from scheduling
                        // more callbacks before it is disposed.
                        m_timerUsage.Change(Timeout.Infinite, Timeout.Infinite);
                        m_timerUsage.Dispose();
                        // Nulling the field turns the callback's rearm at its end into a no-op if
                        // it is mid-run during disposal.
                        m_timerUsage = null;
                    }
                }

                // Only the network subscription is removed here; the CPU and memory handlers are
                // removed in OnHardwareUsageDetailClosing.
                NetworkWatcher.Instance.NetworkUsageCheck -= OnNetworkUsageCheck;
            }
        }

        #region Events manager

        /// <summary>
        /// Static change callback required by the dependency property registration; it forwards to
        /// the instance when the owner is this dialog type.
        /// </summary>
        private static void OnSelectedHardwarePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HardwareInformationDlg hardware = d as HardwareInformationDlg;
            if (hardware != null)
            {
                hardware.OnSelectedHardwareChanged();
            }
        }

        #endregion Events manager

        #region Events publisher

        private void OnButtonVideoBenchmarkTestClicked(object sender, RoutedEventArgs e)
        {
            // Does nothing when no video service was found in Initialize.
            m_videoService?.ShowBenchmarkTestPopup();
        }

        private void OnCpuUsageCheck(object sender, CpuUsageEventArgs e)
        {
            // The usage is copied into a local before queuing, so the lambda holds only the int
            // and not the event arguments.
            int cpuUsage = e.Usage;
            // BeginInvoke queues the setter on the window's dispatcher without blocking the code
            // that raised the event.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => CpuUsage = cpuUsage));
        }

        private void OnMemoryUsageCheck(object sender, MemoryUsageEventArgs e)
        {
            // All three values are read before queuing so the UI update uses one consistent
            // sample.
            double total = e.MemoryTotal;
            double used = e.MemoryUsed;
            int usage = e.Usage;

            //Update the memory part UI
            Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                    new Action(() =>
                                        {
                                            MemoryTotal = total;
                                            MemoryUsed = used;
                                            MemoryUsage = usage;
                                        }));
        }

        //When closing the window, stop watching for usage (memory and CPU)
        private void OnHardwareUsageDetailClosing(object sender, CancelEventArgs e)
        {
            CpuWatcher.Instance.CpuUsageCheck -= OnCpuUsageCheck;
            MemoryWatcher.Instance.MemoryUsageCheck -= OnMemoryUsageCheck;
        }

        /// <summary>
        /// Whenever visibility changes, specific information for the current selection is fetched
        /// again at once instead of waiting for the next tick.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (SelectedHardware != null)
                SpecificInformation = MediaPlayerProxy.HardwareManagementService.GetHardwareSpecificInformation(SelectedHardware);

            ChangeComputationStatus();
        }

        /// <summary>
        /// Pairs StartUsing with StopUsing on the CPU watcher, so CPU sampling runs only while the
        /// dialog is visible.
        /// </summary>
        private void ChangeComputationStatus()
        {
            if (IsVisible)
            {
                CpuWatcher.Instance.StartUsing();
            }
            else
            {
                CpuWatcher.Instance.StopUsing();
            }
        }

        private void OnNetworkUsageCheck(object sender, NetworkWatcherEventArgs e)
        {
            // The lambda reads the event arguments when it runs on the dispatcher, not when the
            // event is raised.
            Action updateUI = new Action(() =>
            {
                // Clamps usage at 100, so a reported 130 shows as 100 while 85 passes through
                // unchanged.
                NetworkUsage = e.NetworkUsage > 100 ? 100 : e.NetworkUsage;
                NetworkSend = e.Sent;
                NetworkReceive = e.Received;
                NetworkCard = e.NetworkCard;
            });

            // Queued at the default priority, unlike the CPU and memory updates, which use
            // Background.
            Dispatcher.BeginInvoke(updateUI);
        }

        private void OnSelectedHardwareChanged()
        {
            // The field copy is what the timer thread reads; it is kept in step with the
            // dependency property here.
            m_selectedHardware = SelectedHardware;

            if (m_selectedHardware != null)
            {
                // A null selection skips this block, so the previous monitor entries stay in
                // place.
                s_displayNames.Clear();

                // Each monitor name is matched against Win32 display devices in AddDisplay, which
                // adds at most one entry per name.
                foreach (string displayName in m_selectedHardware.MonitorsName)
                {
                    AddDisplay(displayName);
                }
            }
        }

        private void OnToubleshootHardwareButtonClick(object sender, RoutedEventArgs e)
        {
            // Sentinel workspaces open the Sentinel help file and every other application type
            // opens the Config help file, both in the current culture.
            var filePath = ((IApplicationAware)Workspace).ApplicationType == Lantedor.Synergis.Common.Enumerations.ApplicationType.Sentinel ? GlobalDefinitions.RetrieveHelpFilePath(Lantedor.Synergis.Common.Enumerations.ApplicationType.Sentinel, TLanguage.CurrentCulture) :
                                                                                                                                                    GlobalDefinitions.RetrieveHelpFilePath(Lantedor.Synergis.Common.Enumerations.ApplicationType.Config, TLanguage.CurrentCulture);
            // The topic path includes the current culture's display name, so the topic must exist
            // under that culture folder in the help file.
            string topicPath = $@"/Topics/SecurityCenter/{TLanguage.CurrentCulture.DisplayName}/T_SC_TroubleshootingHardwareAccelerationIssues.html";
            try
            {
                // An ArgumentException from ShowHelp is caught and ignored, so the click then
                // simply does nothing.
                System.Windows.Forms.Help.ShowHelp(null, filePath, System.Windows.Forms.HelpNavigator.Topic, topicPath);
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once per interval, and does the slow hardware queries off
        /// the UI thread before posting results to the dispatcher.
        /// </summary>
        private void OnTimerUsageElapsed(object state)
        {
            lock (s_timerUsageLock)
            {
                // Dispose has already run, so there is nothing to suspend or rearm.
                if (m_timerUsage == null)
                {
                    return;
                }
                // Suspends the timer while this tick works, so a slow hardware query cannot cause
                // callbacks to overlap.
                m_timerUsage.Change(Timeout.Infinite, Timeout.Infinite);
            }

            try
            {
                if (System.Windows.Forms.SystemInformation.TerminalServerSession)
                {
                    // The remote-state change is posted only on the first tick after entering a
                    // remote session; later remote ticks do nothing.
                    if (m_isRemoteSessionInternal == false)
                    {
                        m_isRemoteSessionInternal = true;

                        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            // In a remote session the GPU panel is hidden by clearing
                            // availability, specific information and the hardware count.
                            IsRemoteSession = true;
                            IsGpuAvailable = false;
                            SpecificInformation = null;
                            HardwareCount = 0;
                        }));
                    }
                }
                else
                {
                    // Stays null when nothing is selected, which clears SpecificInformation on the
                    // UI thread.
                    HardwareSpecificInformation specificInformation = null;
                    if (m_selectedHardware != null)
                    {
                        specificInformation = MediaPlayerProxy.HardwareManagementService.GetHardwareSpecificInformation(m_selectedHardware);
                    }

                    // GetGpuUsage also sets IsGpuAvailable synchronously on the dispatcher before
                    // this update is queued.
                    int gpuUsage = GetGpuUsage();

                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        // The returning-from-remote flag is reset on the dispatcher, so
                        // IsRemoteSession and the internal flag change together.
                        if (m_isRemoteSessionInternal == true)
                        {
                            IsRemoteSession = false;
                            m_isRemoteSessionInternal = false;
                        }

                        GpuUsage = gpuUsage;
                        SpecificInformation = specificInformation;
                        // Count of the shared static list, which may have been refilled by another
                        // instance's Initialize.
                        HardwareCount = Hardware.Count;
                    }));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and the timer is still rearmed below, so one bad
                // query does not stop the updates.
                GlobalLogManager.GetClassLogger(GetType()).TraceWarning(ex, "Exception while fetching the gpu usage...");
            }

            lock (s_timerUsageLock)
            {
                // Rearms with the normal interval; the null-conditional skips this when Dispose
                // ran during the tick.
                m_timerUsage?.Change(s_timerUsageInterval, s_timerUsageInterval);
            }
        }

        #endregion Events publisher

        /// <summary>
        /// Must run before the dialog shows data: all subscriptions, the timer and the initial
        /// hardware lists start here, and Dispose undoes the timer and network parts.
        /// </summary>
        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);

            // Initializing hardware usage cpu & memory
            CpuWatcher.Instance.CpuUsageCheck += OnCpuUsageCheck;
            // These two subscriptions are removed in OnHardwareUsageDetailClosing, not in Dispose.
            MemoryWatcher.Instance.MemoryUsageCheck += OnMemoryUsageCheck;

            // hardware usage network
            IsNetworkInformationAvailable = NetworkWatcher.Instance.IsNetworkInformationAvailable;
            // The network handler is attached only when the watcher reports information available,
            // and Dispose removes it without checking.
            if (IsNetworkInformationAvailable)
            {
                NetworkWatcher.Instance.NetworkUsageCheck += OnNetworkUsageCheck;
            }

            // Begin timer for hardware usage
            m_timerUsage = new Timer(OnTimerUsageElapsed);
            // The timer is created stopped and started here with a one-second first delay and
            // period, so it can tick while the rest of Initialize still runs.
            m_timerUsage.Change(s_timerUsageInterval, s_timerUsageInterval);

            IsRemoteSession = System.Windows.Forms.SystemInformation.TerminalServerSession;

            // Fetch data
            CpuName = GetCpuName();
            // Both names come from WMI and fall back to an empty string on any failure.
            SystemType = GetSystemType();

            // In a terminal server session the hardware list is not cleared or refilled and keeps
            // whatever it held before.
            if (System.Windows.Forms.SystemInformation.TerminalServerSession == false)
            {
                List<HardwareInformation> hardwareInformation =
                    MediaPlayerProxy.HardwareManagementService.GetHardwareInformation();
                // Cleared before refilling because the list is static and may hold entries from an
                // earlier dialog.
                s_hardware.Clear();

                foreach (HardwareInformation hardware in hardwareInformation)
                {
                    // GPU and CPU entries get an accelerator image; any other hardware type keeps
                    // the image it came with.
                    switch (hardware.Hardware)
                    {
                        case HardwareType.GPU:
                            hardware.Image =
                                ImageProvider.GetImageUriString(Lantedor.VideoSurveillance.Resources.Images.LargeImage.GpuAccelerator);
                            break;

                        case HardwareType.CPU:
                            hardware.Image =
                                ImageProvider.GetImageUriString(Lantedor.VideoSurveillance.Resources.Images.LargeImage.CpuAccelerator);
                            break;
                    }
                    s_hardware.Add(hardware);
                }
            }

            // Selecting the first entry fires the property-changed callback, which builds the
            // monitor list for it.
            if (Hardware.Count > 0)
            {
                SelectedHardware = Hardware[0];
            }
            // Set after filling so the count matches the list as it stands now.
            HardwareCount = Hardware.Count;

            // Resolved through the workspace's service container; may be null, in which case no
            // bindings are set.
            m_videoService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IVideoService>();

            if (m_videoService != null)
            {
                // One-way bindings keep the benchmark and acceleration flags following the video
                // service's properties without writing back.
                Binding b = new Binding() { Source = m_videoService, Path = new PropertyPath(nameof(IVideoService.IsBenchmarkTestRequired)), Mode = BindingMode.OneWay };
                BindingOperations.SetBinding(this, IsVideoBenchmarkTestRequiredProperty, b);

                Binding binding = new Binding() { Source = m_videoService, Path = new PropertyPath(nameof(IVideoService.IsHardwareAccelerationSupported)), Mode = BindingMode.OneWay };
                BindingOperations.SetBinding(this, IsHardwareAccelerationSupportedProperty, binding);
            }

            // The video card group box shows only in Sentinel workspaces and is collapsed
            // otherwise.
            m_gbVideoCardInfo.Visibility = ((IApplicationAware)Workspace).ApplicationType == Lantedor.Synergis.Common.Enumerations.ApplicationType.Sentinel ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Queries the hardware list anew on each call, marks GPU availability on the UI thread,
        /// and returns the highest of the three loads across all entries, or -1 when no hardware is
        /// listed.
        /// </summary>
        private int GetGpuUsage()
        {
            List<HardwareInformation> hardwareInformation = MediaPlayerProxy.HardwareManagementService.GetHardwareInformation();

            if (hardwareInformation == null || hardwareInformation.Count == 0)
            {
                // Invoke blocks the timer thread until the dispatcher has applied the flag, unlike
                // the BeginInvoke calls elsewhere.
                Dispatcher.Invoke
                    (DispatcherPriority.Background,
                     new Action(() => IsGpuAvailable = false)
                    );

                // -1 is passed on unchanged and ends up in GpuUsage.
                return -1;
            }

            Dispatcher.Invoke
                (DispatcherPriority.Background,
                 new Action(() => IsGpuAvailable = true)
                );

            // Starts at 0, so all-null specific information gives 0, not -1.
            int maxLoad = 0;

            foreach (HardwareInformation hardware in hardwareInformation)
            {
                HardwareSpecificInformation hardwareSpecificsInformation = MediaPlayerProxy.HardwareManagementService.GetHardwareSpecificInformation(hardware);

                // Entries without specific information are skipped.
                if (hardwareSpecificsInformation != null)
                {
                    // The maximum over GPU, memory-controller and video-engine loads across every
                    // entry: loads of 30, 55, 10 on one entry and 70, 5, 5 on another give 70.
                    maxLoad = Math.Max(hardwareSpecificsInformation.GpuLoad, maxLoad);
                    maxLoad = Math.Max(hardwareSpecificsInformation.MemoryControllerLoad, maxLoad);
                    maxLoad = Math.Max(hardwareSpecificsInformation.VideoEngineLoad, maxLoad);
                }
            }

            return maxLoad;
        }

        #region UserControl

        /// <summary>
        /// Finds the display adapter whose device name equals the given logical name, then the
        /// screen with the same name, and adds one labeled entry with the monitor description and
        /// resolution.
        /// </summary>
        private void AddDisplay(string logicalName)
        {
            // Without a workspace or its monitor collection no entry is added.
            if (Workspace == null || ((Lantedor.Workspace.IWorkspace)Workspace).Monitors == null)
            {
                return;
            }

            // Adapter index for EnumDisplayDevices, post-incremented on each call.
            UInt32 i = 0;
            DisplayDevice d;
            DisplayDevice d2;
            // The loop ends when the call fails, since the freshly created struct then keeps a
            // null DeviceName, when the adapter name matches, or after 500 indices.
            do
            {
                d = new DisplayDevice();
                d2 = new DisplayDevice();
                // The Win32 call reads cb to learn the structure size, so it must be set before
                // every call.
                d.cb = Marshal.SizeOf(d);

                // A null device name enumerates adapters; d2 is filled only for adapters that
                // exist, so after the loop it describes the matched adapter's first monitor.
                if (EnumDisplayDevices(null, i++, ref d, 0))
                {
                    d2.cb = Marshal.SizeOf(d2);
                    // Flag 1 queries the monitor attached to this adapter. Its DeviceString
                    // becomes the description shown.
                    EnumDisplayDevices(d.DeviceName, 0, ref d2, 1);
                }
            } while (d.DeviceName != null && d.DeviceString != null && d.DeviceName != logicalName && i < 500);

            // We found the hardware.
            if (d.DeviceName == logicalName)
            {
                // Screen match
                foreach (System.Windows.Forms.Screen s in System.Windows.Forms.Screen.AllScreens)
                {
                    // The matching screen supplies the resolution shown in the entry.
                    if (s.DeviceName == logicalName)
                    {
                        //extract current monitor number
                        int i2;
                        // Only the last character is parsed: a name ending in '3' gives 3, and a
                        // name ending in a non-digit leaves i2 at 0.
                        int.TryParse(d.DeviceName.Substring(d.DeviceName.Length - 1, 1), out i2);

                        MonitorDisplay display = new MonitorDisplay();
                        display.Name = string.Format("{0} {1}", TLanguage.GetString(TID.Monitors), i2);
                        // Combines the monitor's description with the screen bounds, for example a
                        // 1920 by 1080 screen gives the description followed by (1920x1080).
                        display.Info = string.Format("{0} ({1}x{2})", d2.DeviceString, s.Bounds.Width, s.Bounds.Height);
                        s_displayNames.Add(display);

                        // Returns after the first matching screen, so each call adds at most one
                        // entry.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Name of the first row from the WMI processor query; any exception, or no
        /// rows, gives an empty string.
        /// </summary>
        private string GetCpuName()
        {
            try
            {
                var managementObjectSearcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                foreach (var queryObj in managementObjectSearcher.Get())
                {
                    return queryObj["Name"].ToString();
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Formats the first WMI operating system row as Caption followed by OSArchitecture in
        /// parentheses; an exception or no rows gives an empty string.
        /// </summary>
        private string GetSystemType()
        {
            try
            {
                // The using block disposes the searcher even when returning from inside the loop.
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                {
                    foreach (System.Management.ManagementObject managementObject in searcher.Get())
                    {
                        var productName = ((string)managementObject["Caption"]);
                        var architecture = ((string)managementObject["OSArchitecture"]);
                        return $"{productName} ({architecture})";
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// With lpDevice null and dwFlags 0 the call enumerates display adapters by index; with an
        /// adapter name it enumerates that adapter's monitors.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnumDisplayDevices(
                                                        string lpDevice,
                                                        uint iDevNum,
                                                        ref DisplayDevice lpDisplayDevice,
                                                        uint dwFlags);

        /// <summary>
        /// Bit values marshaled into DisplayDevice.StateFlags; as a Flags enum they combine with
        /// bitwise OR.
        /// </summary>
        [Flags]
        private enum DisplayDeviceStateFlags
        {
            /// <summary>
            /// The device is part of the desktop.
            /// </summary>
            AttachedToDesktop = 0x1,

            MultiDriver = 0x2,

            /// <summary>
            /// The primary desktop is on the device.
            /// </summary>
            PrimaryDevice = 0x4,

            /// <summary>
            /// Represents a pseudo device used to mirror application drawing for remoting or other purposes.
            /// </summary>
            MirroringDriver = 0x8,

            /// <summary>
            /// The device is VGA compatible.
            /// </summary>
            VgaCompatible = 0x16,

            /// <summary>
            /// The device is removable; it cannot be the primary display.
            /// </summary>
            Removable = 0x20,

            /// <summary>
            /// The device has more display modes than its output devices support.
            /// </summary>
            ModesPruned = 0x8000000,

            Remote = 0x4000000,

            Disconnect = 0x2000000
        }

        /// <summary>
        /// Item type of DisplayNames: Name holds the localized monitor label with its number and
        /// Info the description with resolution.
        /// </summary>
        public class MonitorDisplay
        {
            public string Info { get; set; }

            public string Name { get; set; }
        }

        //http://msdn.microsoft.com/en-us/library/dd183569(v=vs.85).aspx
        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        private struct DisplayDevice
        {
            // ReSharper disable FieldCanBeMadeReadOnly.Local
            [MarshalAs(UnmanagedType.U4)]
            public int cb;

            /// <summary>
            /// Fixed-size ANSI character buffers; these sizes fix the struct layout, so
            /// Marshal.SizeOf gives the value that cb must carry.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;

            /// <summary>
            /// Marshaled as a 4-byte unsigned value to match the native field width.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public DisplayDeviceStateFlags StateFlags;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        #endregion UserControl
    }
}
