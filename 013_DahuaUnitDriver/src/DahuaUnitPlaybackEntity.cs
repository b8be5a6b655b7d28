/*
 * Runs one playback session against a Dahua unit and feeds the received video to the shared
 * packetizer. InitializeReplay creates a TCP forwarder to the archiver port and registers it with
 * the packetizer. StartReplay then connects that forwarder, opens an SDK playback and stores its
 * handle under the entity guid; when the session is paused, StartReplay hands off to ResumeReplay
 * instead. While m_paused is set, OnDataReceived copies incoming buffers into a queue, and
 * ResumeReplay pushes them to the packetizer before resuming the SDK. StopReplay releases the
 * handle and the forwarder, and StartReplay and PauseReplay both require InitializeReplay to have
 * run first.
 */
#region
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using PacketForwarder;
using UnitDriverBase;
using UnitDriverCommon;
using DebugTrace = UnitDriverBase.DebugTrace;
#endregion
namespace DahuaUnitDriver
{
    public class DahuaUnitPlaybackEntity
    {
        private readonly DahuaUnitPlayback m_playback;
        /// <summary>
        /// Holds managed copies of buffers that arrive while paused. ClearQueue swaps in a new
        /// queue rather than draining this one, so the field is not readonly.
        /// </summary>
        private ConcurrentQueue<byte[]> m_bufferQueue;
        private IStreamForwarder m_forwarder;
        /// <summary>
        /// Set from the command in InitializeReplay and used by the SDK callbacks (OnDataReceived,
        /// OnDownloadProgress, OnFirstFrameReceived), which carry no entity guid of their own.
        /// </summary>
        private Guid m_playbackGuid;
        /// <summary>
        /// Sends OnDataReceived either to the packetizer or to the queue, and makes StartReplay act
        /// as a resume.
        /// </summary>
        private bool m_paused;

        /// <summary>
        /// These three properties read through the owning playback object on every access.
        /// </summary>
        public DahuaUnit DahuaUnit
        {
            get { return m_playback.DahuaUnit; }
        }

        public DahuaPacketizer.DahuaPacketizer Packetizer
        {
            get { return m_playback.Packetizer; }
        }

        public ThreadSafeDualDictionary<Guid, int> PlaybackHandles
        {
            get { return m_playback.PlaybackHandles; }
        }

        public DahuaUnitPlaybackEntity(DahuaUnitPlayback playback)
        {
            m_playback = playback;
            m_playbackGuid = Guid.Empty;
            m_paused = false;
            m_bufferQueue = new ConcurrentQueue<byte[]>();
        }

        #region playback
        /// <summary>
        /// Prepares the forwarder and packetizer hookup only; no SDK playback is opened here.
        /// </summary>
        public IEnumerator<ITask> InitializeReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            m_playbackGuid = sendCommandParams.EntityGuid;
            m_paused = false;

            if (m_forwarder != null)
            {
                // An earlier forwarder is torn down first so that re-initializing does not leave a
                // stale connection behind. The handle lookup inside StopReplay uses the new
                // command's entity guid.
                yield return new SafeIterativeTask(() => StopReplay(responseMsg, sendCommandParams));
            }

            //get Forwarder port in
            if (!sendCommandParams.Params.TryGetValue(ParameterType.ArchiverPort, out var archiverPort) ||
                !int.TryParse(archiverPort.Value, out var forwarderPort))
            {
                // Reached when the port is missing or is not an integer.
                var text = "No archiver port for playback.";
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, text);
                DebugTrace.Error("Dahua Driver", DahuaUnit.UnitGuid, text);
                yield break;
            }

            // Only the presence of the encoder guid is checked; StartReplay parses it later.
            if (!sendCommandParams.Params.TryGetValue(ParameterType.EncoderGuid, out var encoderGuid))
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Playback request for unknown encoder.");
                yield break;
            }

            // The forwarder is created unconnected; StartReplay opens the connection.
            m_forwarder = new Forwarder(DahuaUnit.ConnectParameters.ArchiverIPv4, forwarderPort, ConnectionType.Tcp);
            // OnFirstFrameReceived is registered as the callback that sends the success event,
            // carrying the first frame's time.
            Packetizer.SetPlaybackForwarder(sendCommandParams.EntityGuid, m_forwarder, OnFirstFrameReceived);

            ((OnCommand)responseMsg.ResponseParams).Params.Add(new ParamValuePairResponse(ParameterType.PlaybackStream, "h264"));

        }

        public IEnumerator<ITask> StartReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // A start that arrives while paused is treated as a resume.
            if (!m_paused)
            {
                DateTime psSeekTime;
                DateTime psSeekEndTime;

                // Needs the seek time, an end time (the playback end, or else the media export
                // end), and the encoder guid, with both times parsed in invariant culture as UTC.
                // If any of these fails, the method ends without setting an error or sending an
                // event.
                if (sendCommandParams.Params.TryGetValue(ParameterType.PlaybackSeekTime, out var seekTime) &&
                    (sendCommandParams.Params.TryGetValue(ParameterType.PlaybackEndTime, out var endTime) ||
                     sendCommandParams.Params.TryGetValue(ParameterType.MediaExportEndTime, out endTime)) &&
                    (sendCommandParams.Params.TryGetValue(ParameterType.EncoderGuid, out var encoderGuid) &&
                     DateTime.TryParse(seekTime.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal,
                                       out psSeekTime) &&
                     DateTime.TryParse(endTime.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal,
                                       out psSeekEndTime)))
                {
                    // This event is sent from this method only on failure paths. On success,
                    // OnFirstFrameReceived sends its own event.
                    var startReplayResponse = new OnEvent(EventType.PlaybackStartOrResumed, sendCommandParams.EntityGuid);


                    if (m_forwarder == null)
                    {
                        var text = "Stream needs to be initialized before playback start.";
                        DebugTrace.Error("Dahua Driver", DahuaUnit.UnitGuid, text);
                        responseMsg.SetErrorInfo(StatusCode.InvalidParameter, text);
                        startReplayResponse.Params.UpdateOrAdd(ParameterType.Response, false);
                        DahuaUnit.DriverCallbacks.SendBackEvent(this.DahuaUnit.UnitGuid, startReplayResponse);
                        yield break;
                    }

                    // Connect is tried only when the forwarder is not already connected. If it
                    // fails, the forwarder is dropped, so InitializeReplay must run again before
                    // the next start.
                    if (!m_forwarder.IsConnected() && !m_forwarder.Connect())
                    {
                        responseMsg.SetErrorInfo(StatusCode.UnitError,
                                                 "Could not connect to the forwarder.");
                        startReplayResponse.Params.UpdateOrAdd(ParameterType.Response, false);
                        DahuaUnit.DriverCallbacks.SendBackEvent(this.DahuaUnit.UnitGuid, startReplayResponse);
                        m_forwarder = null;
                        yield break;
                    }
                    // Drops buffers left over from an earlier pause and clears m_paused.
                    ClearQueue();

                    bool forward = true;

                    if (sendCommandParams.Params.TryGetValue(ParameterType.PlaybackForward, out var playbackForward))
                    {
                        // bool.Parse throws for anything other than "true" or "false"
                        // (case-insensitive).
                        forward = bool.Parse(playbackForward.Value);
                    }

                    var channel = DahuaUnit.GetEntityNumberZeroBased(Guid.Parse(encoderGuid.Value));
                    var playHandle = 0;
                    // AsyncAction.Execute records any failure in responseMsg. The lambda writes
                    // playHandle, which is read after the yield.
                    yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                                                                                 () => playHandle =
                                                                                       DahuaUnit.SdkClient
                                                                                                .StartPlayback(
                                                                                                    channel,
                                                                                                    psSeekTime.ToUniversalTime(),
                                                                                                    psSeekEndTime.ToUniversalTime(),
                                                                                                    forward)));

                    // A handle of 0 counts as failure even when responseMsg is OK.
                    if (responseMsg.IsOk() && playHandle != 0)
                    {
                        // The packetizer state is reset before the handle is registered, so the
                        // new stream does not mix with earlier data.
                        Packetizer.Reset(sendCommandParams.EntityGuid);

                        PlaybackHandles.Add(sendCommandParams.EntityGuid, playHandle);
                    }
                    else
                    {
                        // On failure, StopReplay closes the forwarder and clears the queue before
                        // the false response is reported.
                        yield return new SafeIterativeTask(() => StopReplay(responseMsg, sendCommandParams));
                        startReplayResponse.Params.UpdateOrAdd(ParameterType.Response, false);
                        DahuaUnit.DriverCallbacks.SendBackEvent(this.DahuaUnit.UnitGuid, startReplayResponse);
                    }
                }
            }
            else
            {
                yield return new SafeIterativeTask(() => ResumeReplay(responseMsg, sendCommandParams));
            }

            yield break;

        }

        public IEnumerator<ITask> ResumeReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // call for playback resume
            var startReplayResponse = new OnEvent(EventType.PlaybackStartOrResumed, sendCommandParams.EntityGuid);
            // Queued buffers are flushed before the SDK resumes, so the packetizer receives data
            // in arrival order.
            if (PlaybackHandles.TryGetValue(sendCommandParams.EntityGuid, out var playHandle))
            {
                while (m_bufferQueue.TryDequeue(out var data))
                {
                    // Each queued array is copied back into unmanaged memory because
                    // Packetizer.OnDataReceived takes a pointer, as the SDK callback does.
                    var bufPtr = IntPtr.Zero;
                    try
                    {
                        bufPtr = Marshal.AllocHGlobal(data.Length);
                        Marshal.Copy(data, 0, bufPtr, data.Length);
                        Packetizer.OnDataReceived(sendCommandParams.EntityGuid, bufPtr, (uint) data.Length);
                    }
                    catch (Exception ex)
                    {
                        // A buffer that fails is logged and skipped; the loop moves on to the next
                        // one.
                        var text = string.Format("Resume failed: {0}", ex.Message);
                        DebugTrace.Warning("Dahua Driver", DahuaUnit.UnitGuid, text);
                    }
                    finally
                    {
                        // FreeHGlobal does nothing for IntPtr.Zero, so this also covers an
                        // allocation that threw.
                        Marshal.FreeHGlobal(bufPtr);
                    }
                }

                // Cleared before the SDK resumes so that new data goes straight to the packetizer.
                m_paused = false;

                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                                                                             () =>
                                                                                 DahuaUnit.SdkClient.ResumePlayback(
                                                                                     playHandle)));
                // A true response is sent whatever result the resume call left in responseMsg.
                startReplayResponse.Params.UpdateOrAdd(ParameterType.Response, true);
                DahuaUnit.DriverCallbacks.SendBackEvent(this.DahuaUnit.UnitGuid, startReplayResponse);
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError,
                                         "Attempting to resume playback but no playback handle were found.");
            }

            // Also runs when no handle was found, which resets m_paused and lets the next start
            // open a new playback.
            ClearQueue();
            yield break;
        }

        /// <summary>
        /// Fails when InitializeReplay has not run. If no handle exists for the entity, responseMsg
        /// is left unchanged.
        /// </summary>
        public IEnumerator<ITask> PauseReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            if (m_forwarder == null)
            {
                var text = "Stream needs to be initialized before playback start.";
                DebugTrace.Error("Dahua Driver", DahuaUnit.UnitGuid, text);
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, text);
                yield break;
            }

            if (PlaybackHandles.TryGetValue(sendCommandParams.EntityGuid, out var playHandle))
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                                                                             () =>
                                                                                 DahuaUnit.SdkClient.PausePlayback(
                                                                                     playHandle)));
                // Set only if the SDK pause succeeded; otherwise data keeps flowing to the
                // packetizer.
                m_paused = responseMsg.IsOk();
            }

            yield break;
        }

        /// <summary>
        /// Detach playback to dahua unit and close forwarder if any
        /// </summary>
        public IEnumerator<ITask> StopReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The SDK playback is stopped first, then the handle and the packetizer's forwarder
            // for this entity are removed.
            if (PlaybackHandles.TryGetValue(sendCommandParams.EntityGuid, out var playHandle))
            {
                yield return new SafeIterativeTask(() => AsyncAction.Execute(responseMsg,
                                                                             () =>
                                                                                 DahuaUnit.SdkClient.StopPlayback(
                                                                                     playHandle)));
                PlaybackHandles.Remove(sendCommandParams.EntityGuid);
                Packetizer.RemoveForwarder(EntityType.VideoStream, sendCommandParams.EntityGuid);
            }

            // The forwarder is closed only if connected, but the reference is always cleared, so
            // StartReplay will then require a new InitializeReplay.
            if (m_forwarder != null)
            {
                if (m_forwarder.IsConnected())
                {
                    m_forwarder.Close();
                }

                m_forwarder = null;
            }

            // Also sets m_paused to false, so a stopped session starts fresh.
            ClearQueue();
        }

        /// <summary>
        /// Only downloadedSize is checked. uint.MaxValue marks completion, and every other value is
        /// ignored.
        /// </summary>
        public void OnDownloadProgress(uint totalSize, uint downloadedSize)
        {
            if (downloadedSize == uint.MaxValue)
            {
                DahuaUnit.OnDownloadCompleted(this, new DahuaUnit.DownloadCompletedEventArgs(m_playbackGuid));
            }
        }

        /// <summary>
        /// An SDK data callback. The entity comes from m_playbackGuid, so it is only meaningful
        /// after InitializeReplay.
        /// </summary>
        public void OnDataReceived(IntPtr buffer, uint bufferSize)
        {
            if (!m_paused)
            {
                Packetizer.OnDataReceived(m_playbackGuid, buffer, bufferSize);
            }
            else
            {
                // While paused, the unmanaged buffer is copied into a managed array so the queue
                // never holds the SDK's pointer.
                byte[] managedObject = new byte[bufferSize];
                Marshal.Copy(buffer, managedObject, 0, (int) bufferSize);
                m_bufferQueue.Enqueue(managedObject);
            }
        }

        #endregion

        #region utils

        /// <summary>
        /// Swaps in an empty queue and clears the pause flag in one step; both StartReplay and
        /// StopReplay rely on this.
        /// </summary>
        private void ClearQueue()
        {
            m_bufferQueue = new ConcurrentQueue<byte[]>();
            m_paused = false;
        }

        private void OnFirstFrameReceived(DateTime firstFrameTime)
        {
            DebugTrace.Info("Dahua Driver", DahuaUnit.UnitGuid, string.Format("DahuaUnitPlaybackEntity.OnFirstFrameReceived: {0}", firstFrameTime));
            // Shifts the frame time by the SDK time zone offset before formatting. For example,
            // with an offset of 2 hours, a frame at 14:00 is reported as 12:00.
            firstFrameTime = firstFrameTime - DahuaUnit.SdkClient.TimeZone;
            var startPlaybackResponse = new OnEvent(EventType.PlaybackStartOrResumed, m_playbackGuid);
            startPlaybackResponse.Params.Add(new ParamValuePair(ParameterType.PlaybackCurrentTime,
                                                                DahuaHelpers.ConvertToOmnicastPlaybackFormat(firstFrameTime)));
            startPlaybackResponse.Params.UpdateOrAdd(ParameterType.Response, true);
            DahuaUnit.DriverCallbacks.SendBackEvent(DahuaUnit.UnitGuid, startPlaybackResponse);
        }

        #endregion
    }
}
