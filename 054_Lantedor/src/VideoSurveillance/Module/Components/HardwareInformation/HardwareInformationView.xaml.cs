using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Net;
using Lantedor.Diagnostics.Performance;
using Lantedor.Media;
using Lantedor.Platform.Interfaces.HardwareInformation;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Resources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.VideoSurveillance.Module.Components.HardwareInformation
{
    /// <summary>
    /// Interaction logic for HardwareInformationView.xaml
    /// </summary>
    public partial class HardwareInformationView : UserControl, IHardwareInformationView, IDisposable
    {
        #region Dependencies Property Declarations

        /// <summary>
        /// CpuUsage is read-only to bindings; only this class can set it through the key.
        /// </summary>
        public static readonly DependencyPropertyKey CpuUsagePropertyKey =
            DependencyProperty.RegisterReadOnly("CpuUsage", typeof(int), typeof(HardwareInformationView),
                new PropertyMetadata(0));

        public static readonly DependencyProperty GpuUsageProperty =
            DependencyProperty.Register("GpuUsage", typeof(int), typeof(HardwareInformationView),
                new PropertyMetadata(0));

        public static readonly DependencyProperty IsHardwareAccelerationEnabledProperty =
            DependencyProperty.Register("IsHardwareAccelerationEnabled", typeof(bool), typeof(HardwareInformationView),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true until the constructor reads the real availability from the network
        /// watcher.
        /// </summary>
        public static readonly DependencyProperty IsNetworkInformationAvailableProperty =
            DependencyProperty.Register("IsNetworkInformationAvailable", typeof(bool), typeof(HardwareInformationView),
                new PropertyMetadata(true));

        public static readonly DependencyProperty MemoryUsageProperty =
            DependencyProperty.Register("MemoryUsage", typeof(string), typeof(HardwareInformationView),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty NetworkUsageProperty =
            DependencyProperty.Register("NetworkUsage", typeof(int), typeof(HardwareInformationView),
                new PropertyMetadata(0));

        #endregion Dependencies Property Declarations

        #region Public properties

        /// <summary>
        /// Gets or sets the value of the CPU usage, the value is the percent of the CPU used between 0 and 100.
        /// </summary>
        public int CpuUsage
        {
            get { return (int)GetValue(CpuUsagePropertyKey.DependencyProperty); }
            set { this.SetValue(CpuUsagePropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the value of the GPU usage, the value is the percent of the GPU used between 0 and 100.
        /// </summary>
        public int GpuUsage
        {
            get { return (int)GetValue(GpuUsageProperty); }
            set { SetValue(GpuUsageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value telling whether the hardware acceleration is enabled.
        /// </summary>
        public bool IsHardwareAccelerationEnabled
        {
            get { return (bool)GetValue(IsHardwareAccelerationEnabledProperty); }
            set { SetValue(IsHardwareAccelerationEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value telling whether the network information are available or not on the system.
        /// </summary>
        public bool IsNetworkInformationAvailable
        {
            get { return (bool)GetValue(IsNetworkInformationAvailableProperty); }
            set { SetValue(IsNetworkInformationAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets the actual workspace, where this view is injected.
        /// </summary>
        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public string MemoryUsage
        {
            get => (string)GetValue(MemoryUsageProperty);
            set => SetValue(MemoryUsageProperty, value);
        }

        /// <summary>
        /// Gets or sets the value of the network usage, the value is the percent of the network used between 0 and 100.
        /// </summary>
        public int NetworkUsage
        {
            get { return (int)GetValue(NetworkUsageProperty); }
            set { SetValue(NetworkUsageProperty, value); }
        }

        #endregion Public properties

        #region Ctor & Dtor

        /// <summary>
        /// The initial CPU and memory values are shown before the first watcher event arrives.
        /// </summary>
        public HardwareInformationView(int cpuUsage, double memoryUsage)
        {
            InitializeComponent();
            
            // StartUsing here is balanced by StopUsing in Dispose; the view must be disposed to
            // release the CPU watcher.
            CpuWatcher.Instance.CpuUsageCheck += OnCpuUsageCheck;
            CpuWatcher.Instance.StartUsing();

            MemoryWatcher.Instance.MemoryUsageCheck += OnMemoryUsageCheck;

            IsNetworkInformationAvailable = NetworkWatcher.Instance.IsNetworkInformationAvailable;
            // The network handler is only attached when network information exists, so the usage
            // stays at zero otherwise.
            if (IsNetworkInformationAvailable)
            {
                NetworkWatcher.Instance.NetworkUsageCheck += OnNetworkUsageCheck;
            }

            // Initial values are applied on the dispatcher at background priority, after the view
            // has finished initializing.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                CpuUsage = cpuUsage;
                GpuUsage = GetGpuUsage();
                MemoryUsage = memoryUsage.ToString();

                // -1 means no GPU information could be read, so hardware acceleration is shown as
                // off.
                if (GpuUsage == -1)
                {
                    IsHardwareAccelerationEnabled = false;
                }
            }));
        }

        /// <summary>
        /// Unsubscribes from the shared watcher singletons; without this the view stays referenced
        /// by them after it is removed.
        /// </summary>
        public void Dispose()
        {
            CpuWatcher.Instance.CpuUsageCheck -= OnCpuUsageCheck;
            CpuWatcher.Instance.StopUsing();

            // Removing the network handler is harmless even when it was never attached.
            NetworkWatcher.Instance.NetworkUsageCheck -= OnNetworkUsageCheck;
            MemoryWatcher.Instance.MemoryUsageCheck -= OnMemoryUsageCheck;
        }

        #endregion Ctor & Dtor

        #region Private methods

        /// <summary>
        /// This update the current usage of the CPU, in percent.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCpuUsageCheck(object sender, CpuUsageEventArgs e)
        {
            // The GPU reading is taken on the event's thread before marshalling, since it can
            // block on the dispatcher itself.
            var gpuUsage = GetGpuUsage();
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                CpuUsage = e.Usage;
                GpuUsage = gpuUsage;

                if (GpuUsage == -1)
                {
                    IsHardwareAccelerationEnabled = false;
                }
            }));
        }

        /// <summary>
        /// This update the current usage of the Memory.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMemoryUsageCheck(object sender, MemoryUsageEventArgs e)
        {
            // The usage is formatted before dispatching so the closure holds only the string.
            var memoryUsage = e.Usage.ToString();
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                MemoryUsage = memoryUsage;
            }));
        }

        private void OnNetworkUsageCheck(object sender, NetworkWatcherEventArgs e)
        {
            Action action = () =>
                {
                    // Network usage is clamped to at most 100 because the bound value is treated
                    // as a percentage.
                    NetworkUsage = e.NetworkUsage > 100 ? 100 : e.NetworkUsage;
                };

            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Returns the used GPU, in percent.
        /// It will use the HardwareManagement, if available.
        /// </summary>
        public int GetGpuUsage()
        {
            // Any failure reading the GPU yields 0 instead of propagating to the timer or UI
            // thread.
            var usage = 0;
            try
            {
                usage = GetGpuUsageFromHardwareManagement();
            }
            catch (Exception) { }

            return usage;
        }

        /// <summary>
        /// Get the GPU usage from the HardwareManagement.
        /// </summary>
        private int GetGpuUsageFromHardwareManagement()
        {
            // On Terminal Server session, using the GPUs can create a general protection fault in the process, because
            // of this call by the server to fill the cache.
            if (System.Windows.Forms.SystemInformation.TerminalServerSession)
            {
                return -1;
            }

            var devices = MediaPlayerProxy.HardwareManagementService.GetHardwareInformation();
            if (devices == null || devices.Count == 0)
            {
                // Dispatcher.Invoke is synchronous; called from the UI thread it runs inline, from
                // a watcher thread it waits for the UI thread.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { IsHardwareAccelerationEnabled = false; }));
                return -1;
            }

            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { IsHardwareAccelerationEnabled = true; }));

            // The reported load is the highest of the GPU, memory controller and video engine
            // loads across all devices, so two devices at 30 and 70 report 70.
            var gpuLoad = 0;
            foreach (var device in devices)
            {
                var hardwareSpecificInformation = MediaPlayerProxy.HardwareManagementService.GetHardwareSpecificInformation(device);
                // Devices without specific information are skipped and do not lower the result.
                if (hardwareSpecificInformation != null)
                {
                    gpuLoad = Math.Max(hardwareSpecificInformation.GpuLoad, gpuLoad);
                    gpuLoad = Math.Max(hardwareSpecificInformation.MemoryControllerLoad, gpuLoad);
                    gpuLoad = Math.Max(hardwareSpecificInformation.VideoEngineLoad, gpuLoad);
                }
            }

            return gpuLoad;
        }

        #endregion Private methods

        /// <summary>
        /// Initialize the component, by setting the workspace.
        /// </summary>
        /// <param name="workspace">Workspace where is injected this view.</param>
        public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // A null workspace is ignored and keeps any workspace already set.
            if (workspace != null)
            {
                Workspace = workspace;
            }
        }
    }
}
