/*
 * Handles workspace commands that act on the cameras of an area: starting and stopping manual
 * recording, adding a bookmark, and blocking or unblocking video. Each command pairs an evaluate
 * callback with an execute callback. The evaluate callback enables the command only when the
 * workspace user holds the matching privilege. The execute callback acts only when the parameter
 * is an IBOArea and the user answers Yes to a confirmation prompt. All callbacks read m_workspace,
 * so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Area;
using Lantedor.Synergis.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Commands;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Windows.Controls.Bookmarks;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Contents
{
    public sealed class AreaContentCommandHandler : IAreaContentCommandHandler
    {
        /// <summary>
        /// Set only by Initialize and null until then, so any evaluate or execute callback that
        /// runs earlier would throw when it dereferences it.
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// Each read builds a new list of new CommandHandler objects, but they all bind to this
        /// instance's methods and so share its m_workspace.
        /// </summary>
        public IList<ICommandHandler> CommandHandlers => new List<ICommandHandler>
        {
            new CommandHandler(WorkspaceCommands.StartRecordingRecursive, OnStartRecordingRecursiveCommandEvaluated, OnStartRecordingRecursiveCommandExecuted),
            new CommandHandler(WorkspaceCommands.StopRecordingRecursive, OnStopRecordingRecursiveCommandEvaluated, OnStopRecordingRecursiveCommandExecuted),
            new CommandHandler(WorkspaceCommands.AddBookmarkRecursive, OnAddBookmarkRecursiveCommandEvaluated, OnAddBookmarkRecursiveCommandExecuted),
            new CommandHandler(WorkspaceCommands.BlockVideoRecursive, OnBlockVideoRecursiveCommandEvaluated, OnBlockVideoRecursiveCommandExecuted),
            new CommandHandler(WorkspaceCommands.UnblockVideoRecursive, OnUnblockVideoRecursiveCommandEvaluated, OnUnblockVideoRecursiveCommandExecuted)
        };

        private void OnAddBookmarkRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            // The AddBookmark privilege alone decides availability; the area parameter is not
            // inspected at evaluation time.
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Privilege.AddBookmark);
            args.Handled = true;
        }

        private void OnAddBookmarkRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            // When the parameter is not an area, Handled stays false and nothing else happens.
            if (args.Parameter is IBOArea area)
            {
                if (AskConfirmation(EntityType.Camera, area))
                {
                    using (var dlg = new BookmarkDlg())
                    {
                        dlg.Initialize(m_workspace);
                        // ShowDialog returns a nullable bool, and GetValueOrDefault treats a null
                        // result like a cancel.
                        if (dlg.ShowDialog().GetValueOrDefault())
                        {
                            // The message is copied to a local before queuing, so the worker never
                            // reads the dialog after the using block disposes it.
                            string message = dlg.Message;
                            // The timestamp is taken when the pool thread runs, not when the user
                            // confirmed, so it can lag slightly behind the click.
                            ThreadPool.QueueUserWorkItem(_ => area.AddBookmark(message, DateTime.UtcNow));
                        }
                    }
                }

                // Set whether or not the user confirmed, so a declined prompt still counts as
                // handled.
                args.Handled = true;
            }
        }

        private void OnBlockVideoRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Privilege.BlockUnblockVideo);
            args.Handled = true;
        }

        private void OnBlockVideoRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            if (args.Parameter is IBOArea area)
            {
                if (AskConfirmation(EntityType.Camera, area))
                {
                    // Passing true selects BlockVideo in the shared helper; the unblock handler
                    // passes false.
                    BlockUnblockCamerasRecursive(area, true);
                }

                args.Handled = true;
            }
        }

        private void OnStartRecordingRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Privilege.RecordManually);
            args.Handled = true;
        }

        private void OnStartRecordingRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            if (args.Parameter is IBOArea area)
            {
                if (AskConfirmation(EntityType.Camera, area))
                {
                    // Runs on a thread-pool thread, so the handler returns without waiting for the
                    // area call; true starts recording.
                    ThreadPool.QueueUserWorkItem(_ => area.TriggerRecordingCameras(true, TimeSpan.Zero));
                }

                args.Handled = true;
            }
        }

        private void OnStopRecordingRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Privilege.RecordManually);
            args.Handled = true;
        }

        private void OnStopRecordingRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            if (args.Parameter is IBOArea area)
            {
                if (AskConfirmation(EntityType.Camera, area))
                {
                    // Same call as the start handler with false, which stops recording.
                    ThreadPool.QueueUserWorkItem(_ => area.TriggerRecordingCameras(false, TimeSpan.Zero));
                }

                args.Handled = true;
            }
        }

        private void OnUnblockVideoRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Privilege.BlockUnblockVideo);
            args.Handled = true;
        }

        private void OnUnblockVideoRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            if (args.Parameter is IBOArea area)
            {
                if (AskConfirmation(EntityType.Camera, area))
                {
                    // Passing false makes the helper call UnblockVideo.
                    BlockUnblockCamerasRecursive(area, false);
                }

                args.Handled = true;
            }
        }

        /// <summary>
        /// Replaces the workspace used by every later callback; call before registering
        /// CommandHandlers.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>
        /// Ask to confirm the executed command.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="area">The area.</param>
        private static bool AskConfirmation(EntityType entityType, IBOArea area)
        {
            // The localized plural name of the entity type fills the first placeholder of the
            // prompt, and the area name fills the second.
            string entityTypeNames = TLanguage.GetString(GlobalTypes.GetEntityDefinition(entityType).PluralNameLowerCaseResourceID);
            string message = string.Format(TLanguage.GetString(6716), entityTypeNames, area.Name);
            // Returns true only when the box reports Yes; any other answer cancels the command.
            return WorkspaceMessageBox.Show(TLanguage.GetString(220), message, TLanguage.GetString(6717), TLanguage.GetString(18), string.Empty, EmoMessageBoxImage.MessageBoxQuestion, EmoMessageBoxInput.Yes).Input == EmoMessageBoxInput.Yes;
        }

        private void BlockUnblockCamerasRecursive(IBOArea area, bool block)
        {
            // Without a video service the method does nothing, with no message to the user.
            IVideoService videoService = m_workspace.Services.Get<IVideoService>();
            if (videoService != null)
            {
                // A null camera list ends the method; an empty list results in no service call.
                var cameras = area.GetCameras(true);
                if (cameras != null)
                {
                    // Every camera GUID is loaded in one EntityQuery before the per-camera
                    // GetEntity lookups below.
                    var entityQuery = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
                    foreach (Guid cameraGuid in cameras)
                    {
                        entityQuery.AddQuery(cameraGuid, EntityType.Camera);
                    }

                    m_workspace.Proxy.EntityManager.EntityQuery(entityQuery);

                    List<Guid> camerasGuid = new List<Guid>();
                    foreach (Guid cameraGuid in cameras)
                    {
                        // Cameras the entity manager cannot return are skipped.
                        IBOCamera camera = m_workspace.Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
                        if (camera != null)
                        {
                            IBlockCameraInfo blockCameraInfo = camera.BlockCameraInfo;
                            // A camera is kept if it has no block info, is not blocked, or its
                            // BlockLevel is at least the user's blocking security level for it;
                            // for example, with block level 3 and user level 2 it is kept, but
                            // with level 1 and user level 2 it is dropped.
                            if (blockCameraInfo == null || !blockCameraInfo.IsBlocked ||
                                blockCameraInfo.BlockLevel >= videoService.GetUserBlockingSecurityLevel(cameraGuid))
                            {
                                camerasGuid.Add(cameraGuid);
                            }
                        }
                    }

                    // Guards against calling the video service with an empty list.
                    if (camerasGuid.Count > 0)
                    {
                        if (block)
                        {
                            // The block starts now and ends at DateTime.MaxValue, which leaves it
                            // open-ended.
                            videoService.BlockVideo(camerasGuid, DateTime.UtcNow, DateTime.MaxValue, TimeSpan.Zero);
                        }
                        else
                        {
                            videoService.UnblockVideo(camerasGuid, DateTime.UtcNow, DateTime.MaxValue);
                        }
                    }
                }
            }
        }
    }
}
