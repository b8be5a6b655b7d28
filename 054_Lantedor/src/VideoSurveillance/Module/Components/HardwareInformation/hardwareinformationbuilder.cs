/*
 * Reports graphics hardware status from the media player's hardware management service and opens
 * the hardware information views. Hardware acceleration counts as enabled only when the service
 * lists at least one adapter and the process is not in a remote terminal session. GPU usage is the
 * highest load found across all adapters. A single detail dialog is kept in a field: it is reused
 * while it is active or visible, and replaced otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Media;
using Lantedor.Platform.Interfaces.HardwareInformation;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.Workspace;

namespace Lantedor.VideoSurveillance.Module.Components.HardwareInformation
{
    /// <summary>
    /// The hardware information builder.
    /// </summary>
    public sealed class HardwareInformationBuilder : ComponentBase, IHardwareInformationBuilder
    {
        #region Attributes

        /// <summary>
        /// The one detail dialog this builder owns. It is reused while shown and disposed when
        /// replaced or when the builder is disposed.
        /// </summary>
        private HardwareInformationDlg m_dialogHardwareInformation;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Indicates whether or not hardware acceleration is enabled.
        /// </summary>
        public Boolean IsHardwareAccelerationEnabled
        {
            get
            {
                // Any exception from the hardware service is treated as acceleration being
                // unavailable, so reading this property never throws.
                try
                {
                    var hwInfoList = MediaPlayerProxy.HardwareManagementService.GetHardwareInformation();
                    // A non-empty adapter list is not enough: inside a terminal server (remote
                    // desktop) session the result is always false.
                    return hwInfoList != null && hwInfoList.Count > 0 && !System.Windows.Forms.SystemInformation.TerminalServerSession;
                }
                catch
                {
                    return false;
                }
            }
        }

        public override String Name => "Hardware information builder";

        public override Guid Type => Synergis.Common.Interfaces.Components.Components.HardwareInformationBuilder;

        public override Guid UniqueId => new Guid("{34C05B57-C33A-4eed-BA10-979E4D196765}");

        #endregion Properties

        #region Destructors

        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);

            // The dialog is disposed after the base dispose. The null check covers a builder whose
            // detail view was never opened.
            m_dialogHardwareInformation?.Dispose();
        }

        #endregion Destructors

        #region Public methods

        public IHardwareInformationView CreateHardwareInformationView(Int32 cpuUsage, Int32 memoryUsage)
        {
            // Each call builds and initializes a new view, which is returned to the caller and is
            // not tracked here.
            var view = new HardwareInformationView(cpuUsage, memoryUsage);
            view.Initialize(Workspace);
            return view;
        }

        public void DisplayHardwareInformationDetailView(Int32 cpuUsage, Int32 memoryUsage, System.Windows.Window owner)
        {
            // By operator precedence this reads "no dialog, or (not active and not visible)". A
            // dialog that is still active or visible is only brought forward, not rebuilt.
            if (m_dialogHardwareInformation == null || !m_dialogHardwareInformation.IsActive && !m_dialogHardwareInformation.IsVisible)
            {
                try
                {
                    m_dialogHardwareInformation?.Dispose();
                    m_dialogHardwareInformation = null;
                    // A wait cursor is shown while the dialog is created. The finally block clears
                    // it even if creation throws.
                    Mouse.OverrideCursor = Cursors.Wait;

                    if (owner == null)
                    {
                        // With no owner given, the workspace's active monitor window owns the
                        // dialog.
                        owner = Workspace.ActiveMonitor.Window;
                    }

                    // Display hardware information dialog.
                    m_dialogHardwareInformation = new HardwareInformationDlg
                                                  {
                                                      Owner = owner
                                                  };

                    m_dialogHardwareInformation.Initialize(Workspace);
                    m_dialogHardwareInformation.CpuUsage = cpuUsage;
                    m_dialogHardwareInformation.MemoryUsage = memoryUsage;
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
            // This runs for both a new and a reused dialog. Show is called only when the dialog is
            // not already visible.
            m_dialogHardwareInformation.Activate();
            if (!m_dialogHardwareInformation.IsVisible)
            {
                m_dialogHardwareInformation.Show();
            }
        }

        public Int32 GetGpuUsage()
		{
		    List<VideoSurveillance.Common.Definitions.HardwareInformation> hardwareInformationList = null;
            try
			{
                // A failed query leaves the list null, which then falls into the -1 case below.
                hardwareInformationList = MediaPlayerProxy.HardwareManagementService.GetHardwareInformation();
			}
			catch
			{
			    // ignored
			}
		    if (hardwareInformationList == null || hardwareInformationList.Count == 0)
			{
				// -1 means "no adapter information", as distinct from a real load of 0.
				return -1;
			}
			// The value starts at 0 and only grows. If an exception stops the loop partway, the
			// highest load found so far is returned.
			var gpuUsage = 0;
			try
			{
			    foreach (var hwInfo in hardwareInformationList)
			    {
                    var hwSpecifInfo = MediaPlayerProxy.HardwareManagementService.GetHardwareSpecificInformation(hwInfo);
                    if (hwSpecifInfo != null)
                    {
                        // The three loads are combined with max, not summed. For example, adapters
                        // reporting (30, 50, 10) and (70, 20, 5) give 70.
                        gpuUsage = Math.Max(hwSpecifInfo.GpuLoad, gpuUsage);
                        gpuUsage = Math.Max(hwSpecifInfo.MemoryControllerLoad, gpuUsage);
                        gpuUsage = Math.Max(hwSpecifInfo.VideoEngineLoad, gpuUsage);
                    }
			    }
			}
			catch
			{
			    // ignored
			}
		    return gpuUsage;
		}

        #endregion // Public methods
    }
}
