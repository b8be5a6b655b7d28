/*
 * One offline unit that watches a folder for uploaded video files and sends each finished file to
 * the driver callbacks as a video import event. Monitoring starts on UnitReady and restarts when
 * the File entity's target path changes. StartMonitoringVideoFiles overwrites the stored
 * subscription without disposing it, so every start is preceded by a stop. Ping only checks that
 * the configured path is reachable, and the streaming commands do nothing.
 */
using System;
using System.Collections.Generic;

using System.Reactive.Linq;
using OfflineUnitDriver.OfflineFilesWatcher;
using Cameras.Common.Parameters;

using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace OfflineUnitDriver
{
    #region OfflineUnit
    public class OfflineUnit : AbstractUnit
    {
        /// <summary>
        /// Replaced on each start and not cleared on stop.
        /// </summary>
        private IDisposable m_videoFileWatcherSubscription;
        /// <summary>
        /// Read each time an import event is built, so a change through DoSetConfig applies to
        /// files reported afterwards.
        /// </summary>
        private bool m_assumeDatesAsLocal;

        public OfflineUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
        }

        #region Commands
        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Ping. Validating access to the video files source"));
            // On failure ValidatePath fills responseMsg with the exception and status, so IsOk
            // afterwards reflects the path check.
            yield return new SafeIterativeTask(() => OfflineHelpers.ValidatePath(m_connectParams, UnitGuid, responseMsg));

            if (responseMsg.IsOk())
            {
                DebugTrace.Info(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Ping Succeeded."));
            }
            else
            {
                DebugTrace.Error(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Ping Failed.", responseMsg.Exception));
            }
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command setConfigParams)
        {
            // Stopping first disposes any running watcher, so repeated UnitReady commands leave
            // one subscription instead of stacking them.
            StopMonitoringVideoFiles();
            StartMonitoringVideoFiles();

            yield break;
        }

        public override IEnumerator<ITask> Stop()
        {
            StopMonitoringVideoFiles();
            yield break;
        }
        #endregion
        #region Configuration
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // The request may target the unit itself or one of its sub-entities. A Guid matching
            // neither ends with an entity-not-found error.
            EntityCaps entityCaps = m_Caps.Guid == setConfigParams.EntityGuid ? this.Caps : this.Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);
            if (entityCaps == null)
            {
                responseMsg.SetErrorEntityNotFound(setConfigParams.EntityGuid);
                yield break;
            }

            // Only File entities take settings here. Other entity types and unknown parameters are
            // ignored without error.
            switch (entityCaps.Type)
            {
                case EntityType.File:
                    foreach (var paramValue in setConfigParams.Params)
                    {
                        switch (paramValue.ParamEnum)
                        {
                            case ParameterType.FileTargetPath:
                                // Paths that differ only in case count as the same, so no restart
                                // happens for them.
                                if (!string.Equals(paramValue.Value, m_connectParams.Path, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // path changed
                                    StopMonitoringVideoFiles();
                                    // Replacing the path between stop and start means the new
                                    // watcher begins with the new folder and remembers no files
                                    // from the old one.
                                    m_connectParams.Path = paramValue.Value;
                                    StartMonitoringVideoFiles();
                                }
                                break;
                            case ParameterType.AssumeVideoDateAsLocal:
                                // Boolean.Parse accepts only true or false, ignoring case and
                                // surrounding white space. Any other text throws FormatException
                                // out of this iterator.
                                m_assumeDatesAsLocal = Boolean.Parse(paramValue.Value);
                                break;
                        }
                    }
                    break;
            }
            yield break;
        }
        #endregion

        #region Live Streaming
        /// <summary>
        /// The streaming commands complete at once and leave the response unchanged.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }
        #endregion

        #region Helpers
        private void StartMonitoringVideoFiles()
        {
            DebugTrace.Info(OfflineUnitDriver.UnitDriverName, UnitGuid, "Starting monitoring uploaded video files. CameraId: ", m_connectParams.UnitName, " Path: ", m_connectParams.Path);
            // Do logs each watcher error, and Retry then resubscribes without limit, so a failing
            // folder listing is retried rather than ending monitoring. The watcher's set of
            // reported files survives these resubscriptions.
            m_videoFileWatcherSubscription = FileUploadWatcher
                .ObserveUploadedFiles(m_connectParams, OfflineHelpers.SupportedFileTypesRegex, TimeSpan.FromSeconds(OfflineHelpers.MinSecondsToConsiderFileUploaded))
                .Do(uploadedFilePath => { }, exc => DebugTrace.Error(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Error while waiting for new video files.", exc)))
                .Retry()
                .Subscribe(uploadedFilePath =>
                {
                    // Retry only reacts to errors signalled through OnError, so an exception
                    // thrown by this handler is caught here instead.
                    try
                    {
                        SendVideoImportCommand(uploadedFilePath);
                    }
                    catch (Exception exc)
                    {
                        DebugTrace.Error(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Error sending video file import command.", exc));
                    }
                });
        }

        private void StopMonitoringVideoFiles()
        {
            // Null only before the first start. The field is not reset after disposal, so a later
            // call disposes the same subscription again.
            if (m_videoFileWatcherSubscription != null)
            {
                DebugTrace.Info(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Stopping monitoring uploaded video files."));
                m_videoFileWatcherSubscription.Dispose();
            }
        }

        private void SendVideoImportCommand(string videoFilePath)
        {
            // Without a video notifier, the file is only logged. The watcher has already recorded
            // it as reported, so it is not offered again.
            EntityCaps videoNotifierCaps = Caps.GetSubEntityCaps(EntityType.VideoNotifier, 1);            
            if (videoNotifierCaps != null)
            {
                OnEvent command = new OnEvent(EventType.VideoImport, videoNotifierCaps.Guid);
                command.Params.UpdateOrAdd(ParameterType.VideoFilePath, videoFilePath);
                // Set to true unconditionally; only files the watcher judged finished reach this
                // method.
                command.Params.UpdateOrAdd(ParameterType.VideoTransferComplete, true);
                command.Params.UpdateOrAdd(ParameterType.CameraId, m_connectParams.UnitName);
                command.Params.UpdateOrAdd(ParameterType.AssumeVideoDateAsLocal, m_assumeDatesAsLocal);
                m_driverCallbacks.SendBackEvent(UnitGuid, command);
                DebugTrace.Info(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Send OmniCommand for new file: " + videoFilePath));
            }
            else
            {
                DebugTrace.Error(OfflineUnitDriver.UnitDriverName, UnitGuid, BuildTraceString("Failed to send OmniCommand for new file. Video encoder does not exist."));
            }
        }

        /// <summary>
        /// With no exception, FormatDebugException returns empty and the string ends in a trailing
        /// space.
        /// </summary>
        private string BuildTraceString(string traceText, Exception exception = null) 
            => String.Format(
                "{0} CameraId: {1} Path: {2} {3}",
                traceText,
                m_connectParams.UnitName, 
                m_connectParams.Path, 
                OfflineHelpers.FormatDebugException(exception));
        #endregion
    }
    #endregion
}
