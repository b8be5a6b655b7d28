using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Diagnostics.Performance;
using Lantedor.Epsilon.Common.Interfaces.Options;
using Lantedor.Epsilon.ModuleVideo.Options.Video;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Tiles.Extensions;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;
using Lantedor.Workspace.Services;
namespace Lantedor.Epsilon.ModuleVideo.QualityCalibration
{
    /// <summary>
    /// Service that degrades the quality of all camera or desktop images as to bring down the CPU overload.
    /// The service analyses the average CPU on a period of time. Whether or not the average CPU load is above a predefined threshold
    /// or not, the service will proceed to degrade to restore quality on cameras or desktops.
    /// </summary>
    /// <seealso cref="IQualityCalibrationService" />
    /// <seealso cref="DispatcherObject" />
    [SupportedApplicationTypeAttribute(Synergis.Common.Enumerations.ApplicationType.Client)]
    internal sealed class QualityCalibrationService : DispatcherObject, IQualityCalibrationService
    {
        /// <summary>
        /// Guards the choice of a degradable component so that degrade, restore, status and disable
        /// never pick from the tile list at the same time.
        /// </summary>
        private readonly object m_syncRoot = new object();
        private readonly CalibrationConfiguration m_configuration;
        private readonly ILogger m_logger;
        /// <summary>
        /// Toggled only by the debug command ToggleTraces; each call flips it, so two calls return
        /// the logger to its earlier subscription state.
        /// </summary>
        private bool m_areDebugTracesEnabled;
        private readonly CalibrationStrategy m_strategy;
        private IWorkspace m_workspace;
        /// <summary>
        /// Set on the first enable and never cleared, so a disable before any enable does not
        /// unsubscribe or call StopUsing on the CPU watcher.
        /// </summary>
        private bool m_cpuWatcherWasStarted;

        /// <summary>
        /// Initializes a new instance of the <see cref="QualityCalibrationService"/> class.
        /// </summary>
        public QualityCalibrationService()
        {
            m_configuration = new CalibrationConfiguration();
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_strategy = new CalibrationStrategy(m_logger, m_configuration);
        }

        #region Implementation of IQualityCalibrationService

        /// <summary>
        /// Initializes the service instance.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // A second call is ignored, so the workspace given first stays in use for the life of
            // the service.
            if (m_workspace != null)
                return;

            m_workspace = workspace;
            SubscribeWorkspace();
        }

        /// <summary>
        /// Called when the availability of a degradable component goes up or down i.e. either getting frames or not.
        /// </summary>
        /// <param name="degradable">The degradable.</param>
        /// <param name="isAvailable">If set to <c>true</c> is available; otherwise <c>false</c>.</param>
        public void NotifyComponentAvailabilityChange(IQualityDegradable degradable, bool isAvailable)
        {
            // A component that just gained or lost frames is brought back to full quality first,
            // so the strategy starts its new evaluation from an undegraded component.
            if (degradable.IsQualityDegraded)
            {
                degradable.RestoreQuality();
            }

            m_logger.TraceInformation(
                "Component \"{0}\" is now {1}. Resetting strategy state to reevaluate our new situation",
                degradable.Name,
                isAvailable ? "available" : "unavailable");

            // State should be reset to reevaluate the situation
            m_strategy.ResetState();
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <remarks>
        /// Do not make the method virtual.
        /// A derived class should not be able to override this method.
        /// </remarks>
        public void Dispose()
        {
            // Unsubscribing is a no-op when Initialize was never called, since UnsubcribeWorkspace
            // checks for a null workspace.
            UnsubcribeWorkspace();
            m_logger.Dispose();
        }

        #endregion

        #region CPU callbacks
        /// <summary>
        /// Called when [cpu usage check].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CpuUsageEventArgs"/> instance containing the event data.</param>
        private void OnCpuUsageCheck(object sender, CpuUsageEventArgs e)
        {
            if (m_logger.IsPerformanceEnabled)
                m_logger.TracePerformance(" -- Cpu usage was evaluated at {0}% --", e.Usage);

            // Runs on the CPU watcher's thread; only the strategy decision is made here, and any
            // change to components is posted to the dispatcher because GetDegradables returns
            // nothing off the UI thread.
            CalibrationAction strategyAction = m_strategy.Apply(e.Usage);
            if (strategyAction == CalibrationAction.Keep)
                return;

            // BeginInvoke does not wait, so several CPU checks can queue actions that run one
            // after another on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (strategyAction)
                {
                    case CalibrationAction.DiminishQuality:
                        m_logger.TraceInformation("Cpu is too high, we must proceed with degradation.");
                        DegradeQuality();
                        break;
                    case CalibrationAction.RecoverQuality:
                        m_logger.TraceInformation("Cpu is sufficiently low, we must proceed with restoration.");
                        // When nothing is left to restore, the last strategy is cleared, so the
                        // status overview stops reporting a restoration that has already finished.
                        if (RestoreQuality() == false)
                        {
                            m_logger.TraceInformation("No more component is required to be restored");
                            m_strategy.LastUsedStrategy = null;
                        }
                        break;
                    default:
                        throw new NotSupportedException(string.Format("CalibrationAction {0} is not supported", strategyAction));
                }
            }));
        }
        #endregion

        #region Option callbacks
        /// <summary>
        /// Called when [enability change].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnEnabilityChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateServiceState((bool)e.NewValue);
        }
        #endregion

        #region Workspace callbacks
        /// <summary>
        /// Called when [workspace initialized].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            UnsubcribeWorkspace();
            ApplyOptions();
        }
        #endregion

        #region Command defenition
        /// <summary>
        /// Forces the service to degrade a component even though it is not required (i.e. nor by CPU evaluation nor cameo bubble)
        /// </summary>
        [DebugMethod]
        internal string ForceDegradeQuality()
        {
            Dispatcher.BeginInvoke(new Action(DegradeQuality));
            return "Force degrade quality successfully invoked!";
        }

        /// <summary>
        /// Forces the service to restore a component even though it is not required to (i.e. nor by CPU evaluation nor cameo bubble)
        /// </summary>
        [DebugMethod]
        internal string ForceRestoreQuality()
        {
            // RestoreQuality's result is discarded here, so a forced restore does not clear the
            // strategy's last used value.
            Dispatcher.BeginInvoke(new Action(() => { RestoreQuality(); }));
            return "Force degrade quality successfully invoked!";
        }

        /// <summary>
        /// Overview of all required components under calibration service.
        /// </summary>
        [UserCommand("Media player commands")]
        [DebugMethod(DisplayName = "Quality calibration service overview")]
        internal void QualityControlStatus()
        {
            var builder = DebugMethodContext.Output;
            // The status is built on the UI thread because GetDegradables returns an empty list on
            // any other thread, which would make every overview report no components.
            DispatcherOperation operation = Dispatcher.BeginInvoke(new Action(() => FillStatus(builder)));

            // We wait 5 seconds to kill the probable dead-lock.
            if (operation.Wait(TimeSpan.FromSeconds(5)) != DispatcherOperationStatus.Completed)
            {
                DebugMethodContext.Output.AppendLine("Could not get the calibration service overview");
                return;
            }

            // An empty output after a completed operation means FillStatus wrote nothing.
            if (DebugMethodContext.Output.Length == 0)
            {
                DebugMethodContext.Output.AppendLine("Could not execute status check on UI thread.");
            }
        }

        /// <summary>
        /// Toggles the tracing of the current behavior of quality calibration.
        /// </summary>
        [UserCommand("Media player traces")]
        [DebugMethod(DisplayName = "Toggle quality calibration traces")]
        internal string ToggleTraces()
        {
            m_areDebugTracesEnabled = !m_areDebugTracesEnabled;
            if (m_areDebugTracesEnabled)
            {
                DebugMethodContext.SubscribeLogger(LogSeverity.Information | LogSeverity.Performance, GetType().FullName);
                return "Quality calibration traces are now turned -ON- if you want the most precise details consider tracing Performance of " + GetType().FullName;
            }

            DebugMethodContext.UnsubscribeLogger(LogSeverity.Information | LogSeverity.Performance, GetType().FullName);
            return "Quality calibration traces are now turned -OFF-";
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Applies the option changes.
        /// </summary>
        private void ApplyOptions()
        {
            var videoOptions = m_workspace.Options.Get<VideoOptionsExtension>();
            if (videoOptions != null)
            {
                // The callback is registered before the current value is applied, so a change to
                // the option from then on also reaches UpdateServiceState.
                videoOptions.RegisterPropertyChangedCallback(OptionNames.DegradedVideoQuality, OnEnabilityChange);
                UpdateServiceState(videoOptions.DegradedVideoQuality);
            }
        }

        /// <summary>
        /// Degrades the quality.
        /// </summary>
        private void DegradeQuality()
        {
            IQualityDegradable degradable;
            lock (m_syncRoot)
            {
                // Only components still at full quality are candidates. Sorting relies on
                // IQualityDegradable ordering, and the first element after sorting is degraded,
                // one component per call.
                var degradables = new List<IQualityDegradable>(GetDegradables().Where(q => q.IsQualityDegraded == false));
                degradables.Sort();
                degradable = degradables.Count == 0 ? null : degradables[0];
            }
            if (degradable != null)
            {
                m_logger.TraceInformation("Degradable component with name \"{0}\" has been choosen victim of quality degradation", degradable.Name);
                // DegradeQuality on the component runs on the thread pool, outside the lock and
                // off the UI thread; IsQualityDegraded may not yet reflect it when the next CPU
                // check arrives.
                ThreadPool.QueueUserWorkItem(j => degradable.DegradeQuality());
            }
            else
            {
                m_logger.TraceInformation("While trying to degrade quality, no component could be found.");
            }
        }

        /// <summary>
        /// Fills the status of the quality calibrations.
        /// </summary>
        /// <param name="builder">The builder.</param>
        private void FillStatus(StringBuilder builder)
        {
            lock (m_syncRoot)
            {
                var degradables = GetDegradables().ToArray();
                if (degradables.Length == 0)
                {
                    builder.AppendLine("There are no degradable component to calibrate.");
                }
                else
                {
                    builder.AppendLine("-----------------------------------------------------------------------");
                    builder.AppendLine("-               Quality calibration service overview                  -");
                    builder.AppendLine("-----------------------------------------------------------------------");
                    builder.AppendLine();
                    builder.AppendLine(string.Format(" - There are {0} components(s) under quality calibrations", degradables.Length));
                    // Hysterisis is shown in whole seconds; a fractional part is truncated, so 2.9
                    // s shows as 2.
                    builder.AppendLine(string.Format(" - Components gets degraded when CPU reaches {0}% for {1} seconds", m_configuration.QualityCompromisedThreshold, (int)m_configuration.Hysterisis.TotalSeconds));
                    builder.AppendLine();
                    builder.AppendLine(string.Format(" - Recently used a \"{0}\" strategy", m_strategy.LastUsedStrategy));
                    builder.AppendLine();

                    var degradedNames = new List<string>();
                    var regularNames = new List<string>();
                    foreach (IQualityDegradable degradable in degradables)
                    {
                        (degradable.IsQualityDegraded ? degradedNames : regularNames).Add(degradable.Name);
                    }

                    builder.AppendLine(" ................... ");
                    builder.AppendLine(". Regular qualities .");
                    builder.AppendLine(" ................... ");
                    if (regularNames.Count == 0)
                    {
                        builder.AppendLine(" ☺ None");
                    }
                    else
                    {
                        foreach (string name in regularNames)
                        {
                            builder.AppendLine(string.Format(" ☺ {0}", name));
                        }
                    }
                    builder.AppendLine();
                    builder.AppendLine(" .................... ");
                    builder.AppendLine(". Degraded qualities .");
                    builder.AppendLine(" .................... ");
                    if (degradedNames.Count == 0)
                    {
                        builder.AppendLine(" ☻ None");
                    }
                    else
                    {
                        foreach (string name in degradedNames)
                        {
                            builder.AppendLine(string.Format(" ☻ {0}", name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the degradable components.
        /// </summary>
        private IEnumerable<IQualityDegradable> GetDegradables()
        {
            // cannot do dispatcher stuff on current thread.
            if (!Dispatcher.CheckAccess())
                return new List<IQualityDegradable>();

            if (m_workspace == null)
                return new List<IQualityDegradable>();

            // Walks every monitor whose active page is a tile layout, takes each tile's current
            // content, and keeps only content that exposes a non-null degradable. The query is
            // lazy, so it is evaluated by the caller while it holds the lock.
            return m_workspace.Monitors
                .Select(monitor => new { monitor, tileLayout = monitor.ActivePage as ITileLayout })
                .Where(c => c.tileLayout != null)
                .Select(c => c.tileLayout)
                .SelectMany(tileLayout => tileLayout.States, (tileLayout, state) => new { tileLayout, state })
                .Where(c => c.state.Content != null)
                .Select(c => c.state.Content.Current)
                .Select(tileContent => new { tileContent, degradableContent = tileContent as IDegradableContent })
                .Where(c => c.degradableContent != null)
                .Select(c => c.degradableContent.Degradable)
                .Where(qualityDegradable => qualityDegradable != null);
        }

        /// <summary>
        /// Restores the quality.
        /// </summary>
        private bool RestoreQuality()
        {
            IQualityDegradable degradable;
            lock (m_syncRoot)
            {
                var degradables = new List<IQualityDegradable>(GetDegradables().Where(q => q.IsQualityDegraded));
                degradables.Sort();
                // The last element after sorting is restored, the opposite end from the one
                // DegradeQuality picks, so components come back in the reverse of the order in
                // which they were degraded.
                degradable = degradables.Count == 0 ? null : degradables[degradables.Count - 1];
            }
            if (degradable != null)
            {
                m_logger.TraceInformation("Degradable component with name \"{0}\" will restore its quality", degradable.Name);
                ThreadPool.QueueUserWorkItem(j => degradable.RestoreQuality());
                return true;
            }
            else
            {
                m_logger.TraceInformation("While trying to restore quality, no degraded component could be found.");
            }
            return false;
        }

        /// <summary>
        /// Subscribes the workspace.
        /// </summary>
        private void SubscribeWorkspace()
        {
            if (m_workspace.IsInitialized)
                OnWorkspaceInitialized(this, null);
            else
                m_workspace.Initialized += OnWorkspaceInitialized;
        }

        /// <summary>
        /// Unsubcribes the workspace.
        /// </summary>
        private void UnsubcribeWorkspace()
        {
            if (m_workspace != null)
                m_workspace.Initialized -= OnWorkspaceInitialized;
        }

        /// <summary>
        /// Updates the state of the service.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        private void UpdateServiceState(bool isEnabled)
        {
            Action cpuWatcherAction = null;
            if (isEnabled)
            {
                // Once we are enabled we keep it enabled ref counted to avoid paralell problem.
                m_cpuWatcherWasStarted = true;
                // Subscribing and StartUsing run on the thread pool, so the caller, which may be
                // the option callback on the UI thread, does not wait on the CPU watcher.
                cpuWatcherAction = () =>
                {
                    CpuWatcher.Instance.CpuUsageCheck += OnCpuUsageCheck;
                    CpuWatcher.Instance.StartUsing();
                };
            }
            else
            {
                // We proceed by restoring the quality of all components just to be sure.
                lock (m_syncRoot)
                {
                    // Restoration here is synchronous and covers every degraded component, but
                    // only when called on the UI thread; from another thread GetDegradables yields
                    // nothing and none are restored.
                    foreach (IQualityDegradable degradable in GetDegradables())
                    {
                        if (degradable.IsQualityDegraded)
                        {
                            degradable.RestoreQuality();
                        }
                    }
                }

                // The watcher is stopped only if this service has started it, which keeps
                // StartUsing and StopUsing paired.
                if (m_cpuWatcherWasStarted)
                {
                    cpuWatcherAction = () =>
                    {
                        CpuWatcher.Instance.CpuUsageCheck -= OnCpuUsageCheck;
                        CpuWatcher.Instance.StopUsing();
                    };
                }
            }

            if (cpuWatcherAction != null)
            {
                ThreadPool.QueueUserWorkItem(q => cpuWatcherAction.Invoke());
            }
        }
        #endregion
    }
}
