/*
 * Turns command-matrix actions into workspace operations, but only when the workspace reports the
 * Sentinel application type. Execute casts the action to MatrixCommandAction and switches on its
 * code. Most codes go straight to CommandManager.ExecuteCommand with a WorkspaceCommands value and
 * either Argument1 or 0. Camera, task, sequence, monitor and playback codes use private helpers.
 * These helpers find the displayed tile layout, or a monitor page, through Workspace.ActiveMonitor
 * and Workspace.Monitors, and then change the selected content. The helpers return bools, but
 * Execute uses only the camera helper's result, to decide whether to fall back to the task lookup.
 */
namespace Lantedor.Epsilon.ModuleGeneral.ActionHandlers
{
    using Lantedor.Epsilon.Common.Interfaces.Alarms;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Routables;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.Pages;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Routables.Actions;
    using Lantedor.Workspace.Monitors;
    using Lantedor.Workspace.Pages;
    using Lantedor.Windows.Data.Diagnostics;
    using System;

    /// <summary>
    /// Stateless apart from base.Workspace: every branch reads the workspace's monitors, services,
    /// entity proxy and command manager at call time.
    /// </summary>
    internal sealed class MatrixCommandActionHandler : ActionHandler
    {
        public override ActionType ActionType
        {
            get { return EpsilonActionType.MatrixCommand; }
        }

        /// <summary>
        /// Handles MatrixCommand action.
        /// </summary>
        public override void Execute(Lantedor.Synergis.Routables.Actions.Action action)
        {
            // Any action that is not a MatrixCommandAction, including null, returns here with no
            // effect.
            MatrixCommandAction matrixCommandAction = action as MatrixCommandAction;
            if (matrixCommandAction == null)
                return;

            // Workspace must implement IApplicationAware or this explicit cast throws. For any
            // application type other than Sentinel, every matrix code is ignored.
            if (((global::Lantedor.Synergis.Common.Interfaces.IApplicationAware)(this.Workspace)).ApplicationType == ApplicationType.Sentinel)
            {
                if (action != null)
                {
                    // Codes from MatrixCommand and MatrixCommandEpsilon share this switch. A code
                    // with no case does nothing.
                    switch (matrixCommandAction.MatrixCommandCode)
                    {
                        //Supported command from commend matrix

                        case MatrixCommand.SelectTask:
                            // The argument is tried as a camera or sequence id first. The task
                            // lookup runs only when MatrixCommandSelectCamera returns false: when
                            // no tile content builder service is available, or when a tile layout
                            // is shown and the id is no camera or sequence.
                            if (!this.MatrixCommandSelectCamera(matrixCommandAction.Argument1))
                                this.MatrixCommandSelectTask(matrixCommandAction.Argument1);
                            break;

                        case MatrixCommand.ShowSequence:
                            // Argument1 is used as the sequence id. The helper's result is
                            // discarded.
                            this.MatrixCommandSelectSequence(matrixCommandAction.Argument1);
                            break;

                        // Argument1 is a monitor logical id and Argument2 a 1-based tile number.
                        // If no monitor matches, the active monitor stays as it was, and the tile
                        // step below still applies to it. For example, Argument1 2 with Argument2
                        // 3 activates monitor 2 and selects tile index 2; Argument2 0 leaves tile
                        // selection alone.
                        case MatrixCommand.SelectMonitor:
                            // Select the monitor.                                        
                            if (base.Workspace.ActiveMonitor.LogicalId != matrixCommandAction.Argument1)
                            {
                                // The scan stops at the first monitor whose LogicalId matches, so
                                // with duplicate ids the earliest one in Monitors wins.
                                foreach (IMonitor monitor in base.Workspace.Monitors)
                                {
                                    if (monitor.LogicalId == matrixCommandAction.Argument1)
                                    {
                                        base.Workspace.ActiveMonitor = monitor;
                                        break;
                                    }
                                }
                            }
                            // If a tile is set, select it.
                            if (matrixCommandAction.Argument2 > 0)
                            {
                                // Reads ActiveMonitor again, so after a switch above this is the
                                // newly activated monitor. Pages that are not ITileLayoutHost skip
                                // tile selection.
                                if (base.Workspace.ActiveMonitor.ActivePage is ITileLayoutHost tileHost)
                                {
                                    ITileLayout layout = tileHost.DisplayedLayout;
                                    if (layout != null)
                                    {
                                        layout.SelectTile(matrixCommandAction.Argument2 - 1);
                                    }
                                }
                            }
                            break;

                        case MatrixCommand.Ctrl:
                            //Cycle Pattern Next
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.CyclePatternNext, matrixCommandAction.Argument1);
                            break;

                        case MatrixCommandEpsilon.SelectTilePattern:
                            // Argument1 is handed to the workspace command unchanged, so its
                            // meaning is decided by the SelectTilePattern command handler.
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SelectTilePattern, matrixCommandAction.Argument1);
                            break;

                        case MatrixCommandEpsilon.ToggleListen:
                            // Listen and talk are toggles with no parameter, so matrix arguments
                            // are ignored.
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleListen, 0);
                            break;

                        case MatrixCommandEpsilon.ToggleTalk:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleTalk, 0);
                            break;

                        case MatrixCommandEpsilon.AcknowledgeAlarm:
                            // Argument1 is forwarded as the AckAlarm parameter.
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.AckAlarm, matrixCommandAction.Argument1);
                            break;

                        // Both iris codes issue the same PtzLock command with parameter 0, so open
                        // and close are not told apart here.
                        case MatrixCommand.Iris_Open:
                        case MatrixCommand.Iris_Close:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PtzLock, 0);
                            break;

                        case MatrixCommand.StartCycle:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleStartStopCycling, 0);
                            break;

                        case MatrixCommand.CyclePatternNext:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.GotoNextContentInCycle, 0);
                            break;

                        case MatrixCommand.CyclePatternPrev:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.GotoPrevContentInCycle, 0);
                            break;

                        // All playback codes share one helper, which reads MatrixCommandCode again
                        // to pick its branch. Its result is discarded.
                        case MatrixCommand.GoToRealTime:
                        case MatrixCommand.Forward:
                        case MatrixCommand.Reverse:
                        case MatrixCommand.FrameForward:
                        case MatrixCommand.FrameReverse:
                        case MatrixCommand.GotoLive:
                        case MatrixCommand.SetPlaybackSpeed:
                            MatrixCommandPlaybackCommands(matrixCommandAction);
                            break;

                        case MatrixCommandEpsilon.EnableDigitalZoom:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleFullscreenTile, 0);
                            break;

                        // Digital Zoom Toggle
                        case MatrixCommandEpsilon.ToggleFullScreen:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleDigitalZoom, 0);
                            break;

                        // These guard tour and snapshot commands take no arguments and always pass
                        // 0.
                        case MatrixCommandEpsilon.StopGuardTour:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopGuardTour, 0);
                            break;

                        case MatrixCommandEpsilon.TakeSnapshot:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SaveSnapshot, 0);
                            break;

                        case MatrixCommandEpsilon.StartGuardTour:
                            base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StartGuardTour, 0);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the DisplayedLayout of the active monitor's active page. It returns null when
        /// Workspace or ActiveMonitor is null, when the page is not an IPage and ITileLayoutHost,
        /// or when the host shows no layout.
        /// </summary>
        private ITileLayout GetCurrentTileLayout()
        {
            ITileLayout layout = null;

            if (base.Workspace != null && base.Workspace.ActiveMonitor != null)
            {
                IPage active = base.Workspace.ActiveMonitor.ActivePage as IPage;
                if (active != null)
                {
                    if (active is ITileLayoutHost host)
                    {
                        layout = host.DisplayedLayout;
                    }
                }
            }
            return layout;
        }

        /// <summary>
        /// Searches in a fixed order and returns the first match. It checks the active page, then
        /// each page of the active monitor in order, then the pages of every monitor whose IsActive
        /// is false. It returns null if none is an IMonitorPage. Unlike GetCurrentTileLayout, it
        /// reads ActiveMonitor without a null check.
        /// </summary>
        private IMonitorPage GetSurveillancePage()
        {
            // First, we check the active monitor active page
            if (base.Workspace.ActiveMonitor.ActivePage is IMonitorPage activePage)
                return activePage;

            // Otherwise, we just return the first surveillance tasks we find.
            // In the future, we might want to be more specific
            // (for example, displaying the macros in the alarm workspace only...)

            // Searching in the active monitor tasks first
            foreach (IPage task in base.Workspace.ActiveMonitor.Pages)
            {
                if (task is IMonitorPage monitorTask)
                    return monitorTask;
            }

            // If still nothing found, we take the first surveillance page that we find
            foreach (IMonitor monitor in base.Workspace.Monitors)
            {
                // Only monitors with IsActive false are scanned here.
                if (!monitor.IsActive)
                {
                    foreach (IPage task in monitor.Pages)
                    {
                        if (task is IMonitorPage monitorTask)
                            return monitorTask;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Handle the commands coming from the command matrix for playback commands.
        /// </summary>
        /// <param name="matrixCommandAction">The matrix command action to execute.</param>
        /// <returns>True if command is successfully handled otherwise false.</returns>
        private bool MatrixCommandPlaybackCommands(MatrixCommandAction matrixCommandAction)
        {
            // Becomes true once a layout with selected content exists, even if that content is not
            // video or the code changes nothing. It stays false when there is no layout or
            // selection, or when an exception is caught.
            bool result = false;

            // Exceptions from the layout or the content are traced and swallowed, so the caller
            // sees false rather than an exception.
            try
            {
                ITileLayout layout = GetCurrentTileLayout();

                if (layout != null && layout.SelectedContent != null)
                {
                    // Content that is not IVideoContent is left untouched, but result is still set
                    // to true below.
                    if (layout.SelectedContent.Current is IVideoContent content)
                    {
                        switch (matrixCommandAction.MatrixCommandCode)
                        {
                            case MatrixCommand.GotoLive://Go to live
                                break;

                            // Works as a toggle between live and playback. Live content gets
                            // SwitchPlaybackVideo and playback content gets SwitchLiveVideo, with
                            // the tile's selected content as the parameter. Any other VideoMode
                            // does nothing.
                            case MatrixCommand.GoToRealTime:
                                if (content.VideoMode == VideoMode.Live)
                                {
                                    base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SwitchPlaybackVideo, layout.SelectedContent);
                                }
                                else if (content.VideoMode == VideoMode.Playback)
                                {
                                    base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SwitchLiveVideo, layout.SelectedContent);
                                }
                                break;

                            case MatrixCommand.Forward:
                                if (content.VideoMode == VideoMode.Playback)
                                {
                                    // Resets to normal forward speed 1.0 and resumes when paused,
                                    // at either end, reversing at -1.0 or faster, or moving
                                    // forward faster than 1.0. For example, Reverse at -2.0
                                    // becomes 1.0 and resumes.
                                    if (content.State == VideoState.Paused || (content.State == VideoState.Reverse && content.PlaybackSpeed <= -1.0) || (content.State == VideoState.Forward && content.PlaybackSpeed > 1.0) || content.State == VideoState.EndReached || content.State == VideoState.BeginReached)
                                    {
                                        content.PlaybackSpeed = 1.0;
                                        content.Resume();
                                    }
                                    else if (content.State == VideoState.Forward || content.State == VideoState.Reverse)
                                    {
                                        // Otherwise the speed moves up one notch on the ladder
                                        // -0.5, -0.333, -0.25, 0.125, 0.25, 0.333, 0.5, 1, and the
                                        // negative notches need IsSmoothReverseSupported. For
                                        // example, 0.25 becomes 0.333. -0.75 becomes -0.5 with
                                        // smooth reverse, but 0.125 without it, via the -1.25
                                        // range. 1.0 stays 1.
                                        if (content.PlaybackSpeed < -0.5 && content.IsSmoothReverseSupported)
                                            content.PlaybackSpeed = -0.5;
                                        else if (content.PlaybackSpeed >= -0.5 && content.PlaybackSpeed < -0.333 && content.IsSmoothReverseSupported)
                                            content.PlaybackSpeed = -0.333;
                                        else if (content.PlaybackSpeed >= -0.333 && content.PlaybackSpeed < -0.25 && content.IsSmoothReverseSupported)
                                            content.PlaybackSpeed = -0.25;
                                        else if (content.PlaybackSpeed >= -1.25 && content.PlaybackSpeed < 0.125)
                                            content.PlaybackSpeed = 0.125;
                                        else if (content.PlaybackSpeed >= 0.125 && content.PlaybackSpeed < 0.25)
                                            content.PlaybackSpeed = 0.25;
                                        else if (content.PlaybackSpeed >= 0.25 && content.PlaybackSpeed < 0.333)
                                            content.PlaybackSpeed = 0.333;
                                        else if (content.PlaybackSpeed >= 0.333 && content.PlaybackSpeed < 0.5)
                                            content.PlaybackSpeed = 0.5;
                                        else if (content.PlaybackSpeed >= 0.5)
                                            content.PlaybackSpeed = 1;
                                    }
                                }
                                break;

                            case MatrixCommand.Reverse:
                                // Only a playing video in playback mode is stepped. Paused or
                                // end-reached content is left alone.
                                if (content.VideoMode == VideoMode.Playback && (content.State == VideoState.Forward || content.State == VideoState.Reverse))
                                {
                                    // Moves one notch down the same ladder: 1 or more becomes 0.5,
                                    // then 0.333, 0.25, 0.125. With smooth reverse, it continues
                                    // to -0.125, -0.25, -0.333, and stops at -0.5. For example,
                                    // 0.5 becomes 0.333. 0.125 without smooth reverse matches no
                                    // branch and is unchanged, and so does 0.75, which lies
                                    // between the 0.5 and 1 ranges.
                                    if (content.PlaybackSpeed <= -0.333 && content.IsSmoothReverseSupported)
                                        content.PlaybackSpeed = -0.5;
                                    else if (content.PlaybackSpeed > -0.333 && content.PlaybackSpeed <= -0.25 && content.IsSmoothReverseSupported)
                                        content.PlaybackSpeed = -0.333;
                                    else if (content.PlaybackSpeed > -0.25 && content.PlaybackSpeed <= -0.125 && content.IsSmoothReverseSupported)
                                        content.PlaybackSpeed = -0.25;
                                    else if (content.PlaybackSpeed > -1.25 && content.PlaybackSpeed <= 0.125 && content.IsSmoothReverseSupported)
                                        content.PlaybackSpeed = -0.125;
                                    else if (content.PlaybackSpeed > 0.125 && content.PlaybackSpeed <= 0.25)
                                        content.PlaybackSpeed = 0.125;
                                    else if (content.PlaybackSpeed > 0.25 && content.PlaybackSpeed <= 0.333)
                                        content.PlaybackSpeed = 0.25;
                                    else if (content.PlaybackSpeed > 0.333 && content.PlaybackSpeed <= 0.5)
                                        content.PlaybackSpeed = 0.333;
                                    else if (content.PlaybackSpeed >= 1)
                                        content.PlaybackSpeed = 0.5;
                                }
                                break;

                            // The first press on playing video pauses it, and each later press
                            // while paused advances one frame.
                            case MatrixCommand.FrameForward:
                                if (content.VideoMode == VideoMode.Playback)
                                {
                                    if (content.State == VideoState.Paused)
                                    {
                                        content.NextFrame();
                                    }
                                    else if (content.State == VideoState.Forward || content.State == VideoState.Reverse)
                                    {
                                        content.Pause();
                                    }
                                }
                                break;

                            case MatrixCommand.FrameReverse:
                                if (content.VideoMode == VideoMode.Playback)
                                {
                                    // This is not an else-if with the check below. The state check
                                    // after Resume reads State again, so the speed is applied in
                                    // the same call only if State already reports Forward or
                                    // Reverse once Resume returns.
                                    if (content.State == VideoState.Paused || content.State == VideoState.BeginReached || content.State == VideoState.EndReached)
                                    {
                                        content.Resume();
                                    }
                                    if (content.State == VideoState.Forward || content.State == VideoState.Reverse)
                                    {
                                        // Argument2 is negated to give a reverse speed, so
                                        // Argument2 2 sets PlaybackSpeed to -2.
                                        content.PlaybackSpeed = -matrixCommandAction.Argument2;
                                    }
                                }
                                break;

                            case MatrixCommand.SetPlaybackSpeed:

                                if (content.VideoMode == VideoMode.Playback)
                                {
                                    // Uses the same resume-then-check order as FrameReverse, but
                                    // applies Argument2 unchanged, so Argument2 4 gives forward
                                    // speed 4.
                                    if (content.State == VideoState.Paused || content.State == VideoState.BeginReached || content.State == VideoState.EndReached)
                                    {
                                        content.Resume();
                                    }
                                    if (content.State == VideoState.Forward || content.State == VideoState.Reverse)
                                    {
                                        content.PlaybackSpeed = matrixCommandAction.Argument2;
                                    }
                                }
                                break;
                        }
                    }

                    result = true;
                }
            }
            catch (Exception e)
            {
                // Only the trace records the failure. The method then returns false.
                ApplicationDiagnostic.Trace("Exception thrown in MatrixCommandPlaybackCommands in Action Service", e);
            }

            return result;
        }

        /// <summary>
        /// Show camera.
        /// </summary>
        private bool MatrixCommandSelectCamera(int camId)
        {
            // This is false when the tile content builder service is unavailable, or when a tile
            // layout is shown and the id is no camera or sequence.
            bool result = false;

            // A missing builder service is the only path that returns false before any layout or
            // entity lookup.
            ITileContentBuilderService svr = base.Workspace.Services.Get<ITileContentBuilderService>();
            if (svr != null)
            {
                ITileLayout layout = GetCurrentTileLayout();
                if (layout != null)
                {
                    // The numeric matrix id is resolved to an entity. Only camera configurations
                    // and camera sequences are shown in a tile.
                    IBOEntity entity = base.Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(camId, true);
                    if (entity != null && (entity.Type == EntityType.CameraConfigurationObject || entity.Type == EntityType.VideoCamSequenceObject))
                    {
                        if (layout.SelectedContent != null)
                        {
                            if (layout.SelectedContent.Current is IVideoContent content)
                            {
                                // Selecting the camera already in the tile acts as a toggle. Live
                                // video clears the tile, and playback video switches back to live.
                                // A different camera replaces the tile content with a new live
                                // group.
                                if (content.Camera == entity.EntityGuid)
                                {
                                    if (content.VideoMode == VideoMode.Live)
                                    {
                                        base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ClearTile, layout.SelectedContent);
                                    }
                                    else if (content.VideoMode == VideoMode.Playback)
                                    {
                                        base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SwitchLiveVideo, layout.SelectedContent);
                                    }
                                    return true;
                                }
                                ITileContentGroup group = svr.Build(entity, ContentTypes.Live);
                                layout.ShowInActiveTile(group);
                                return true;
                            }
                            return true;
                        }
                        ITileContentGroup newContentGroup = svr.Build(entity, ContentTypes.Live);
                        layout.ShowInActiveTile(newContentGroup);
                        return true;
                    }
                    // An id that is no camera or sequence is left to the task lookup.
                    return false;
                }
                // With the service present but no tile layout displayed, the id counts as handled.
                // Execute then skips the task lookup and nothing is shown.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Show camera sequence.
        /// </summary>
        /// <param name="seqId"></param>
        private bool MatrixCommandSelectSequence(int seqId)
        {
            bool result = false;
            IBOEntity seq = null;

            // This lookup is restricted to sequence entities, so an id of another type yields no
            // entity and the method returns false.
            seq = base.Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(seqId, EntityType.VideoCamSequenceObject, true);
            ITileContentBuilderService svr = base.Workspace.Services.Get<ITileContentBuilderService>();
            if (svr != null && seq != null)
            {
                // The page comes from GetSurveillancePage, so the sequence may go to a page on
                // another monitor when the active page is not a monitor page.
                IMonitorPage monitorTask = GetSurveillancePage();

                // No monitoring page found
                if (monitorTask == null)
                    return false;

                // Check if current active page
                bool isActive = monitorTask == base.Workspace.ActiveMonitor.ActivePage;

                // Show the sequence
                ITileContentGroup group = svr.Build(seq, ContentTypes.Live);

                // Check if the user clicked on "Show sequence" a second time, if yes, close it.
                if (monitorTask.SelectedContent != null && monitorTask.SelectedContent.Contains("SequenceGuid") && ((Guid)monitorTask.SelectedContent["SequenceGuid"]) == seq.EntityGuid)
                {
                    base.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ClearTile, monitorTask.SelectedContent);
                }
                else if (monitorTask.ShowInActiveTile(group) && !isActive)
                {
                    // If it is added without activating the monitoring page, we increment its missed alarm counter
                    monitorTask.IncrementMissedEventCount();
                }

                // True whenever the service and sequence exist, whether the tile was cleared,
                // shown, or ShowInActiveTile returned false.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Show task.
        /// </summary>
        private bool MatrixCommandSelectTask(int taskId)
        {
            bool result = false;
            // Otherwise, consider it as a task id.
            IBOEntity entity = null;
            // The numeric id is looked up as a page configuration entity first.
            entity = base.Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(taskId, EntityType.PageConfigurationObject, true);
            if (entity != null)
            {
                IPageService pageService = base.Workspace.Services.Get<IPageService>();
                if (pageService != null)
                {
                    // An already-open task is brought forward by DisplayTask. OpenTask runs only
                    // when DisplayTask returns false. Without a page service nothing happens, but
                    // the result is still true.
                    if (!pageService.DisplayTask(entity.EntityGuid))
                        pageService.OpenTask(entity.EntityGuid);
                }
                result = true;
            }
            else if (taskId == base.Workspace.Proxy.EntityManager.SystemConfiguration.ReservedAlarmMonitoringTaskId)
            {
                IAlarmService alarmService = base.Workspace.Services.Get<IAlarmService>();

                if (alarmService != null)
                {
                    alarmService.ShowAlarmPage();
                }

                result = true;
            }
            // False only when the id matches neither a page entity nor the reserved alarm task id.
            // Execute ignores this value.
            return result;
        }
    }
}
