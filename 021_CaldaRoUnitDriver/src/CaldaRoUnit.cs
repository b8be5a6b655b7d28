/*
 * Adapts an SDK `Unit` object to the `AbstractUnit` driver contract, turning driver requests into
 * SDK calls that report through a `ResponseMsg`. `GetCapabilities` sizes the encoder and PTZ
 * entities from the unit's input video ports and builds `Caps`. `DoPostGetCapabilitiesSetup` reads
 * that `Caps`, so it must run afterwards; it fills in video standards and joins one concurrent PTZ
 * check per encoder. Stream, PTZ, bitmap-header and playback commands find their input from the
 * entity's Ex-scheme guid. SDK debug events go to `DebugTrace` until `m_isDisposed` is set.
 */
using GarvoNo;
using UnitDriverBase;
using System;
using System.Collections.Generic;
using System.Net;

using Microsoft.Ccr.Core;
using UnitDriverCommon;
using GarvoNo.Sdk.Playback;
using static GarvoNo.UnitConfiguration;
using Cameras.Common.Parameters;

namespace CaldaRoUnitDriver
{
  class CaldaRoUnit : AbstractUnit
  {
    /// <summary>
    /// SDK handle created in the constructor and used by every command; `Dispose` detaches its
    /// debug events and disposes it.
    /// </summary>
    Unit m_sdkUnit;

    /// <summary>
    /// Set once by `Dispose`; the debug handlers read it so they drop events that arrive after
    /// disposal.
    /// </summary>
    bool m_isDisposed = false;

    /// <summary>
    /// Subscribes the three debug handlers, which `Dispose` later removes with matching
    /// unsubscriptions.
    /// </summary>
    public CaldaRoUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
      : base(connectParams, driver, dispatcherQueue)
    {
      m_sdkUnit = new Unit(dispatcherQueue);
      m_sdkUnit.onDebugInfoEvent += OnDebugInfo;
      m_sdkUnit.onDebugWarningEvent += OnDebugWarning;
      m_sdkUnit.onDebugErrorEvent += OnDebugError;
    }

    /// <summary>
    /// The flag makes SDK cleanup run at most once. Events are unsubscribed before the SDK unit is
    /// disposed, so its shutdown cannot call back into this object. `base.Dispose` is still called
    /// on every invocation.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!m_isDisposed)
      {
        if (disposing && m_sdkUnit != null)
        {
          m_sdkUnit.onDebugInfoEvent -= OnDebugInfo;
          m_sdkUnit.onDebugWarningEvent -= OnDebugWarning;
          m_sdkUnit.onDebugErrorEvent -= OnDebugError;

          m_sdkUnit.Dispose();
        }

        m_isDisposed = true;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// The SDK connects to the unit's IPv4 address and writes success or failure into
    /// `responseMsg`.
    /// </summary>
    public IEnumerator<ITask> Connect(ResponseMsg responseMsg)
    {
      yield return new SafeIterativeTask(() => m_sdkUnit.Connect(m_connectParams.IPv4, responseMsg));
    }

    public override IEnumerator<ITask> Stop()
    {
      m_sdkUnit.Disconnect();
      yield break;
    }

    /// <summary>
    /// Counts one encoder and one PTZ motor per input port; output ports are ignored. For example,
    /// four video ports with two inputs give two encoders and two PTZ motors. Both counts are reset
    /// to zero first, so a repeated call does not add to a previous total.
    /// </summary>
    public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
    {
      m_capsBuilder.Configuration.Capabilities.UpdateOrAdd(ParameterType.Brand_ModelName, m_sdkUnit.Capabilites.ModelName);

      EntityCapsConfiguration encoderCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);
      encoderCaps.NumberOfInstancesSpecified = true;
      encoderCaps.NumberOfInstances = 0;

      EntityCapsConfiguration ptzCaps = m_capsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.PtzMotor);
      ptzCaps.NumberOfInstancesSpecified = true;
      ptzCaps.NumberOfInstances = 0;

      foreach (var videoPort in m_sdkUnit.Capabilites.VideoPorts)
      {
        if (videoPort.IsInput)
        {
          encoderCaps.NumberOfInstances++;
          ptzCaps.NumberOfInstances++;
        }
      }

      // Entities are built with the Ex guid scheme, which the command handlers decode with
      // `GetChannelIdFromExGuid`.
      Caps = CapsBuilder.BuildEntityCaps(UnitGuid, EntityCapsBuilder.GuidScheme.Ex, null);
      yield break;
    }

    /// <summary>
    /// Encoder i is matched to the i-th input port and to `ptzCapsList[i]`; the two lists have
    /// equal length because `GetCapabilities` gives them the same count.
    /// </summary>
    public override IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
    {
      List<EntityCaps> encoderCapsList = Caps.GetSubEntityCapsList(EntityType.VideoEncoder);
      List<EntityCaps> ptzCapsList = Caps.GetSubEntityCapsList(EntityType.PtzMotor);
      Port<EmptyValue> ptzCheckCompletionPort = new Port<EmptyValue>();
      var inputVideoPorts = Array.FindAll(m_sdkUnit.Capabilites.VideoPorts, p => p.IsInput);

      for (int videoPortIndex = 0; videoPortIndex < encoderCapsList.Count; videoPortIndex++)
      {
        var encoderCaps = encoderCapsList[videoPortIndex];

        // The caps list can be longer than the input ports the unit reports. Extra encoders get no
        // video standard but still get a PTZ check.
        if (videoPortIndex < inputVideoPorts.Length)
        {
          // PAL is the default. NTSC is chosen only when the port format contains "ntsc" in any
          // case, for example "NTSC-M".
          var tvStandard = "pal";
          var vidStandard = ParameterType.VidStandardPAL;

          if (inputVideoPorts[videoPortIndex].Format.ToLower().Contains("ntsc".ToLower()))
          {
            tvStandard = "ntsc";
            vidStandard = ParameterType.VidStandardNTSC;
          }

          encoderCaps.Params.UpdateOrAdd(ParameterType.EncoderVideoStandard, tvStandard);

          // Only the first video input under the encoder receives the standard, and it is skipped
          // when that sub-entity is absent.
          var videoInput = encoderCaps.GetSubEntityCaps(EntityType.VideoInput, 1);
          if (videoInput != null)
          {
            // The value copied is the one stored in the input's internal parameters under the
            // chosen PAL or NTSC key.
            videoInput.Params.UpdateOrAdd(ParameterType.VidInputVideoStandard, videoInput.InternalParams[vidStandard].Value);
          }
        }

        // Copies the index so each task keeps its own value; the loop variable itself would
        // already equal the list count when a task runs, which is past the end of the list.
        int videoPortIndexForLambda = videoPortIndex;
        // Each check is queued on the dispatcher, so PTZ checks for different encoders can run at
        // the same time.
        Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(
          () => CheckPtzAvailability(ptzCapsList[videoPortIndexForLambda], ptzCheckCompletionPort)));
      }

      // The join needs one post for each encoder. With no encoders nothing is posted, so no wait
      // is needed.
      if (encoderCapsList.Count > 0)
      {
        // We have to wait on the PTZ join to complete before building the caps
        yield return ptzCheckCompletionPort.Join(encoderCapsList.Count, delegate { });
      }
    }

    /// <summary>
    /// `SupportsPtz` records whether the SDK port check succeeded. A completion is posted after the
    /// check whether it passed or failed, so the join in `DoPostGetCapabilitiesSetup` counts every
    /// encoder.
    /// </summary>
    private IEnumerator<ITask> CheckPtzAvailability(EntityCaps entityCaps, Port<EmptyValue> ptzCheckCompletionPort)
    {
      ResponseMsg responseMsg = new ResponseMsg();
      yield return new SafeIterativeTask(() => m_sdkUnit.CheckPTZPort((int)entityCaps.Number, responseMsg));

      entityCaps.Params.UpdateOrAdd(ParameterType.Id, (int)entityCaps.Number);
      entityCaps.Params.UpdateOrAdd(ParameterType.SupportsPtz, responseMsg.IsOk());

      ptzCheckCompletionPort.Post(null);
    }

    /// <summary>
    /// Reports only the SDK's current connection flag; no traffic is sent to the unit.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
    {
      if (m_sdkUnit.IsConnected)
      {
        responseMsg.ResponseParams.StatusCode = StatusCode.OK;
      }
      else
      {
        responseMsg.ResponseParams.StatusCode = StatusCode.UnitConnectionFailure;
      }
      yield break;
    }

    /// <summary>
    /// Returns OK without adding any parameters.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
    {
      responseMsg.ResponseParams.StatusCode = StatusCode.OK;
      yield break;
    }

    /// <summary>
    /// When a parameter is invalid, `GetStreamingParameters` has already written the error into
    /// `responseMsg`, so the method just ends. Otherwise the SDK streams the input to the resolved
    /// address and port.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
    {
      IPAddress destinationAddress;
      int destinationPort;
      bool isMulticast;

      if (!GetStreamingParameters(responseMsg, sendCommandParams.Params, out destinationAddress, out destinationPort, out isMulticast))
        yield break;

      int inputId = CommonGuidHelpers.GetChannelIdFromExGuid(sendCommandParams.EntityGuid);

      yield return new SafeIterativeTask(() =>
        m_sdkUnit.StartVideoInput(inputId, destinationAddress.ToString(), destinationPort, responseMsg));
    }

    /// <summary>
    /// The SDK stop is synchronous, and no status is written to the response here.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
    {
      int inputId = CommonGuidHelpers.GetChannelIdFromExGuid(sendCommandParams.EntityGuid);

      m_sdkUnit.StopVideoInput(inputId);
      yield break;
    }

    /// <summary>
    /// Accepts any configuration without changing the unit.
    /// </summary>
    public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
    {
      yield break;
    }

    /// <summary>
    /// Any SDK failure is replaced with a `NotImplemented` error naming port 8000 plus the input
    /// id; for input 3 the message names port 8003. The reset clears the SDK's error before the new
    /// one is set.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
    {
      int inputId = CommonGuidHelpers.GetChannelIdFromExGuid(sendCommandParams.EntityGuid);

      yield return new SafeIterativeTask(() =>
        m_sdkUnit.ControlPtz(inputId, sendCommandParams.CommandType, sendCommandParams.Params, responseMsg));

      if (!responseMsg.IsOk())
      {
        responseMsg.ResetToOkStatus();
        responseMsg.SetErrorInfo(StatusCode.NotImplemented, "The PTZ port " + (8000 + inputId) + " is not configured on the unit");
      }
    }

    /// <summary>
    /// The SDK delivers the header through a callback that assigns the captured local, which stays
    /// default when no callback runs. On success each header field is appended as a string to the
    /// `OnCommand` response.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_GetStreamBitmapHeader(ResponseMsg responseMsg, Command sendCommandParams)
    {
      BITMAPINFOHEADER bitmapInfoHeader;
      int inputId = CommonGuidHelpers.GetChannelIdFromExGuid(sendCommandParams.EntityGuid);
      bitmapInfoHeader = default(BITMAPINFOHEADER);

      yield return new SafeIterativeTask(() =>
        m_sdkUnit.GetBitmapHeader(inputId, (bmih) => { bitmapInfoHeader = bmih; }, responseMsg));

      if (responseMsg.IsOk())
      {
        var onCommand = (OnCommand)responseMsg.ResponseParams;
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderSize, bitmapInfoHeader.biSize.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderWidth, bitmapInfoHeader.biWidth.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderHeight, bitmapInfoHeader.biHeight.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderPlanes, bitmapInfoHeader.biPlanes.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderBitCount, bitmapInfoHeader.biBitCount.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderCompression, bitmapInfoHeader.biCompression.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderSizeImage, bitmapInfoHeader.biSizeImage.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderXPelsPerMeter, bitmapInfoHeader.biXPelsPerMeter.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderYPelsPerMeter, bitmapInfoHeader.biYPelsPerMeter.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderClrUsed, bitmapInfoHeader.biClrUsed.ToString()));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.BitmapInfoHeaderClrImportant, bitmapInfoHeader.biClrImportant.ToString()));
      }
    }

    /// <summary>
    /// A missing or empty start or stop value leaves the range open at `MinValue` or `MaxValue`.
    /// Command types not listed in the switch do nothing.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_UnitPlayback(ResponseMsg responseMsg, Command sendCommandParams)
    {
      int inputId = CommonGuidHelpers.GetChannelIdFromExGuid(sendCommandParams.EntityGuid);
      DateTime startDateTime = DateTime.MinValue;
      DateTime endDateTime = DateTime.MaxValue;

      ParamValuePair param;
      if (sendCommandParams.Params.TryGetValue(ParameterType.StartDateTimeRec, out param) && param.Value != string.Empty)
        startDateTime = DateTime.Parse(param.Value);
      if (sendCommandParams.Params.TryGetValue(ParameterType.StopDateTimeRec, out param) && param.Value != string.Empty)
        endDateTime = DateTime.Parse(param.Value);

      switch (sendCommandParams.CommandType)
      {
        case CommandType.QuerySequence:
        case CommandType.UnitPlaybackQueryJumps:
        {
          var sequences = new List<ISequence>();
          yield return new SafeIterativeTask(() =>
            QuerySequences(inputId, startDateTime, endDateTime, sequences, responseMsg));
          break;
        }

        case CommandType.OnPlaybackStart:
        case CommandType.OnPlaybackStop:
        {
          // A new controller is created for each command, and debug events are forwarded only for
          // its lifetime. The sequence is opened at the start time, and the sequences in the range
          // are then reported in the same response.
          var playback = new PlaybackController(m_dispatcherQueue);
          playback.onDebugInfoEvent += OnDebugInfo;
          playback.onDebugWarningEvent += OnDebugWarning;
          playback.onDebugErrorEvent += OnDebugError;

          yield return new SafeIterativeTask(() =>
            m_sdkUnit.OpenSequence(inputId, startDateTime, playback, responseMsg));

          var sequences = new List<ISequence>();
          yield return new SafeIterativeTask(() =>
            QuerySequences(inputId, startDateTime, endDateTime, sequences, responseMsg));

          playback.onDebugInfoEvent -= OnDebugInfo;
          playback.onDebugWarningEvent -= OnDebugWarning;
          playback.onDebugErrorEvent -= OnDebugError;

          break;
        }
      }
    }

    /// <summary>
    /// Each sequence adds a start and stop pair that share one record index, so two sequences
    /// produce indices 0 and 1. Times are formatted to the millisecond without a zone.
    /// </summary>
    private IEnumerator<ITask> QuerySequences(int inputId, DateTime startDateTime, DateTime endDateTime,
      List<ISequence> sequences, ResponseMsg responseMsg)
    {
      yield return new SafeIterativeTask(() =>
        m_sdkUnit.QuerySequences(inputId, startDateTime, endDateTime, sequences, responseMsg));

      int recIndex = 0;
      var onCommand = (OnCommand)responseMsg.ResponseParams;

      foreach (var sequence in sequences)
      {
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.StartDateTimeRec, recIndex, sequence.Start.ToString("yyyy-MM-ddTHH:mm:ss.fff")));
        onCommand.Params.Add(new ParamValuePairResponse(ParameterType.StopDateTimeRec, recIndex, sequence.End.ToString("yyyy-MM-ddTHH:mm:ss.fff")));
        recIndex++;

        // OK is set only when at least one sequence exists; with none, the status stays as the SDK
        // left it.
        onCommand.StatusCode = StatusCode.OK;
      }
    }

    /// <summary>
    /// Transport is trimmed and compared case-insensitively. Unicast sends to the archiver's IPv4
    /// address on the given port. Multicast takes both port and address from the command. Any
    /// missing or unknown value sets `InvalidParameter` and returns false.
    /// </summary>
    private bool GetStreamingParameters(ResponseMsg responseMsg, ParamValuePairContainer parameters,
      out IPAddress destinationAddress, out int destinationPort, out bool isMulticast)
    {
      destinationAddress = IPAddress.None;
      destinationPort = 0;
      isMulticast = false;

      ParamValuePair transport;
      if (!parameters.TryGetValue(ParameterType.StreamingConnectionTransportType, out transport))
      {
        SetResponseError(responseMsg, "Command should contain connection type.");
        return false;
      }
      string transportType = transport.Value.Trim();
      if (string.IsNullOrEmpty(transportType))
      {
        SetResponseError(responseMsg, "Command should contain connection type.");
        return false;
      }

      if (string.Compare("unicast_udp", transportType, true) == 0)
      {
        ParamValuePair param;
        if (!parameters.TryGetValue(ParameterType.StreamingConnectionPort, out param))
        {
          SetResponseError(responseMsg, "Command should contain a unicast port value.");
          return false;
        }

        destinationPort = Convert.ToInt32(param.Value);
        destinationAddress = IPAddress.Parse(m_connectParams.ArchiverIPv4);
      }
      else if (string.Compare("multicast_udp", transportType, true) == 0)
      {
        ParamValuePair param;
        if (!parameters.TryGetValue(ParameterType.StreamingMulticastConnectionPort, out param))
        {
          SetResponseError(responseMsg, "Command should contain a multicast port value.");
          return false;
        }

        destinationPort = Convert.ToInt32(param.Value);

        if (!parameters.TryGetValue(ParameterType.StreamingMulticastConnectionAddress, out param))
        {
          SetResponseError(responseMsg, "Command should contain a multicast IP address value.");
          return false;
        }

        isMulticast = true;
        destinationAddress = IPAddress.Parse(param.Value);
      }
      else
      {
        SetResponseError(responseMsg, $"Unsupported transport type <{transportType}>.");
        return false;
      }

      return true;
    }

    private void SetResponseError(ResponseMsg responseMsg, string errorMessage)
    {
      responseMsg.SetErrorInfo(StatusCode.InvalidParameter, errorMessage);
    }

    /// <summary>
    /// Returns early after disposal. An exception from tracing is rethrown only while the object is
    /// still live, so failures that race with disposal are swallowed.
    /// </summary>
    private void OnDebugInfo(string message)
    {
      if (m_isDisposed)
      {
        return;
      }

      try
      {
        DebugTrace.Info("CaldaRo", UnitGuid, message);
      }
      catch (Exception ex)
      {
        if (!m_isDisposed)
        {
          throw ex;
        }
      }
    }

    /// <summary>
    /// Same disposal handling as `OnDebugInfo`, at warning level.
    /// </summary>
    private void OnDebugWarning(string message)
    {
      if (m_isDisposed)
      {
        return;
      }

      try
      {
        DebugTrace.Warning("CaldaRo", base.UnitGuid, message);
      }
      catch (Exception ex)
      {
        if (!m_isDisposed)
        {
          throw ex;
        }
      }
    }

    /// <summary>
    /// Same disposal handling as `OnDebugInfo`, at error level.
    /// </summary>
    private void OnDebugError(string message)
    {
      if (m_isDisposed)
      {
        return;
      }

      try
      {
        DebugTrace.Error("CaldaRo", base.UnitGuid, message);
      }
      catch (Exception ex)
      {
        if (!m_isDisposed)
        {
          throw ex;
        }
      }
    }
  }
}
