/*
 * Drives one networked camera unit for the unit-driver framework. It runs as cooperative iterator
 * tasks on a dispatcher queue, and every exchange with the device goes through a fresh message
 * channel built from the connection parameters and the shared buffer pool. GetCapabilities reads
 * streamer, device and codec settings and turns them into entity capabilities. DoSetConfig reads
 * the current codec or motion settings, merges in the requested values, and writes the whole block
 * back. After DoSendCommand_UnitReady, a background loop keeps pulling analytic events and
 * forwards motion-zone changes until Stop clears its flag.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

#pragma warning disable 1591

namespace HoneywellUnitDriver
{
  using Lantedor.Memory;
  using HoneywellProtocol;
  using HoneywellProtocol.Messages;
  using System.Text.RegularExpressions;
  using Cameras.Common.Parameters;

  /// <summary>
  /// Unit implementation whose capability list (Caps) must be built by GetCapabilities before
  /// set-config, stream-URI or event handling can find entities.
  /// </summary>
  internal class HoneywellUnit : AbstractUnit
  {
    /// <summary>
    /// Shared pool handed to every HoneywellMessageChannel this unit creates; the unit itself never
    /// rents from it.
    /// </summary>
    private IBufferPool m_bufferPool;

    /// <summary>
    /// Device compression-quality values in the order the device lists them, so a position in the
    /// list can stand for a percentage.
    /// </summary>
    private List<string> m_compressionRatioList;

    /// <summary>
    /// Per-stream accumulated settings keyed by stream entity GUID, so each set-config request
    /// re-applies every value sent earlier and not just the new ones.
    /// </summary>
    private ConcurrentDictionary<Guid, ParamValuePairContainer> m_currentConfiguration;

    /// <summary>
    /// Loop condition for ReceiveEvents: DoSendCommand_UnitReady sets it and Stop clears it.
    /// </summary>
    private bool m_receiveEvents = false;

    public HoneywellUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, IBufferPool bufferPool)
      : base(connectParams, driver, dispatcherQueue)
    {
      m_bufferPool = bufferPool;
      m_compressionRatioList = new List<string>();
      m_currentConfiguration = new ConcurrentDictionary<Guid, ParamValuePairContainer>();
    }

    /// <summary>
    /// Queries the device three times in sequence: streamer caps, then device configuration, then
    /// codec parameters. Only a failure of the first query skips the capability updates; the later
    /// two have their status reset so a missing answer just leaves defaults.
    /// </summary>
    public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
    {
      var channel = new HoneywellMessageChannel(m_connectParams, m_bufferPool);
      var basicCapabilities = CapsBuilder.Configuration;

      StreamerCapabilities streamerCaps = null;

      // The callback stores the reply in a local, because the iterator only continues once the
      // send task has finished.
      yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, (StreamerCapabilities returnedStreamerCaps) =>
      {
        streamerCaps = returnedStreamerCaps;
      }));

      if (responseMsg.IsOk() && streamerCaps != null)
      {
        if (streamerCaps.CompQualityList != null)
        {
          // The compression list is kept for mapping percentages in DoSetConfig_VideoStream. It is
          // replaced on each call to GetCapabilities.
          m_compressionRatioList.Clear();
          m_compressionRatioList.AddRange(streamerCaps.CompQualityList.Select(compQuality => compQuality.Value));
        }

        // Firmware version is published as the server version of the root entity.
        basicCapabilities.Capabilities.UpdateOrAdd(ParameterType.ServerVersion, streamerCaps.DevfirmwareVer);

        var videoSourceCaps = basicCapabilities.GetSubEntityCapsConfiguration(EntityType.VideoEncoder);

        LocalDeviceConfiguration deviceConfig = null;

        yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, (LocalDeviceConfiguration returnedDeviceConfig) =>
        {
          deviceConfig = returnedDeviceConfig;
        }));

        // The device-configuration read is optional, so its failure must not leak into the overall
        // response status.
        responseMsg.ResetToOkStatus();

        // Motion-detection capabilities are advertised only when the device reports at least one
        // motion zone; the zone count equals the MDLIST length.
        if (deviceConfig != null && deviceConfig.MDLIST != null && deviceConfig.MDLIST.Any())
        {
          videoSourceCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.MotionDetectionHardware, true);
          videoSourceCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.ShowMotionWindows, false);
          videoSourceCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.PauseMotionDetectionHardware, true);
          videoSourceCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.Sensitivity, true);
          videoSourceCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.MotionZoneCount, deviceConfig.MDLIST.Length);
        }

        var streamCapsConfigs = videoSourceCaps.GetSubEntityCapsConfigurationList(EntityType.VideoStream);

        bool isPal = false;

        CodecParams codecParams = null;

        yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, (CodecParams returnedCodecParams) =>
        {
          codecParams = returnedCodecParams;
        }));

        responseMsg.ResetToOkStatus();

        if (codecParams != null)
        {
          // Any other or missing video standard falls back to NTSC timing.
          isPal = string.Equals(codecParams.VideoStandard, "pal", StringComparison.InvariantCultureIgnoreCase);
        }

        // Gives every integer rate from 1 up to the standard's maximum, e.g. PAL publishes
        // "1,2,...,25" and NTSC "1,...,30".
        var maxFrameRate = isPal ? 25 : 30;
        var actualFrameRates = new List<int>();
        for (var i = 1; i <= maxFrameRate; i++)
        {
          actualFrameRates.Add(i);
        }

        foreach (var streamCaps in streamCapsConfigs)
        {
          ParamValuePair encodeType = null;
          if (streamCaps.Capabilities.TryGetValue(ParameterType.EncodeType, out encodeType) && encodeType != null)
          {
            var isMpeg4 = string.Equals(encodeType.Value, "mpeg4", StringComparison.InvariantCultureIgnoreCase);
            // Streams that are not MPEG-4 only get resolutions up to 640 pixels wide; for example
            // 704x480 is dropped for them while 640x480 stays.
            int maxWidth = isMpeg4 ? int.MaxValue : 640;
            // Resolutions are formatted as "WIDTHxHEIGHT" with a lowercase x, which
            // DoSetConfig_VideoStream parses back.
            var videoResolutions = streamerCaps.ResolutionList.Where(resolution => maxWidth >= resolution.width).Select(resolution => string.Format("{0}x{1}", resolution.width, resolution.height));
            streamCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.VideoResolutions, string.Join(",", videoResolutions));

            if (isMpeg4)
            {
              // Device bit rates are divided by 1000, e.g. 4000000 becomes 4000;
              // DoSetConfig_VideoStream multiplies by 1000 again when writing.
              streamCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.MinVideoBitrate, streamerCaps.bitRate.MinBitRate / 1000);
              streamCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.MaxVideoBitrate, streamerCaps.bitRate.MaxBitRate / 1000);
              // The advertised minimum I-frame interval is raised to 2 when the device reports
              // less, e.g. a device minimum of 1 is shown as 2.
              streamCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.MinAutomaticIFrameRate, Math.Max(streamerCaps.GOP.MinGOP, 2));
              streamCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.MaxAutomaticIFrameRate, streamerCaps.GOP.MaxGOP);
            }
          }

          streamCaps.Capabilities.UpdateOrAdd(UnitDriverCommon.ParameterType.ActualFrameRates, string.Join(",", actualFrameRates));
          // Only set when the compression list is non-empty, which means it depends on the first
          // query having returned CompQualityList.
          if (m_compressionRatioList.Any())
          {
            streamCaps.Capabilities.UpdateOrAdd(ParameterType.NoVideoFrameSkip, true);
          }
        }
      }

      // Caps are rebuilt on every call, even if the first query failed, so later lookups always
      // see the latest builder state.
      Caps = CapsBuilder.BuildEntityCaps(UnitGuid);

      yield break;
    }

    /// <summary>
    /// Health check: reads the device settings and compares the MAC-derived GUID with this unit's
    /// GUID.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
    {
      var channel = new HoneywellMessageChannel(m_connectParams, m_bufferPool);

      DeviceSettings deviceSettings = null;
      yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, (DeviceSettings returnedDeviceSettings) =>
      {
        deviceSettings = returnedDeviceSettings;
      }));

      if (responseMsg.IsOk())
      {
        if (deviceSettings != null)
        {
          // The unit GUID is derived from the MAC address, so a matching ping proves this is the
          // same device rather than another one at the same address. On a mismatch an error
          // status is set.
          Guid receivedDeviceGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(150u, deviceSettings.MACAddress);
          if (UnitGuid == receivedDeviceGuid)
          {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
          }
          else
          {
            DebugTrace.Error("Honeywell", UnitGuid, "Ping failed. Received Guid: ", receivedDeviceGuid.ToString(), " Mac: ", deviceSettings.MACAddress, ". Expected Guid: ", UnitGuid.ToString());
            responseMsg.SetErrorInfo(StatusCode.UnrecognizedUnit, "Device answering does not match the expected unit");
          }
        }
        else
        {
          // A reply with no settings object is treated as a connection failure, because the
          // identity cannot be checked.
          responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Could not retrieve mac address from device settings");
        }
      }
    }

    /// <summary>
    /// Starts the event loop as a separate task and returns at once; calling it again while the
    /// loop runs would start a second loop.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
    {
      m_receiveEvents = true;
      Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(ReceiveEvents));
      yield break;
    }

    /// <summary>
    /// Each pass uses a new channel and response, so an error in one pull does not affect the next.
    /// A failed pull is logged, its status is reset, and the loop tries again while the flag is
    /// still set.
    /// </summary>
    private IEnumerator<ITask> ReceiveEvents()
    {
      while (m_receiveEvents)
      {
        var channel = new HoneywellMessageChannel(m_connectParams, m_bufferPool);
        var responseMsg = new ResponseMsg();
        yield return new SafeIterativeTask(() => channel.PullEvents(responseMsg, (AnalyticsEvent analyticEvent) =>
        {
          if (analyticEvent != null)
          {
            // Algorithm names such as "MD3" give zone 3, and the description carries the state,
            // where "1" means motion on and any other integer means off.
            var algorithmRegex = new Regex("MD([0-9]+)");
            var match = algorithmRegex.Match(analyticEvent.algorithmName);
            var zone = 0;
            if (match.Success && match.Groups.Count > 1)
            {
              var zoneString = match.Groups[1].Value;
              var state = 0;
              // Motion events are reported against the first video encoder entity; if the caps
              // have no such entity, or either number fails to parse, the event is dropped without
              // a log.
              var motionCaps = Caps.GetSubEntityCaps(EntityType.VideoEncoder, 1);
              if (int.TryParse(zoneString, out zone) && int.TryParse(analyticEvent.description, out state) && motionCaps != null)
              {
                var onEvent = new OnEvent(EventType.MotionDetected, motionCaps.Guid);

                if (state == 1)
                {
                  onEvent.Params.UpdateOrAdd(ParameterType.MotionActivity, "on");
                }
                else
                {
                  onEvent.Params.UpdateOrAdd(ParameterType.MotionActivity, "off");
                }

                onEvent.Params.UpdateOrAdd(ParameterType.MotionZoneNumber, zone);
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEvent);
              }
            }
            else
            {
              DebugTrace.Warning("Honeywell", UnitGuid, "Unknown event received - Algo: ", analyticEvent.algorithmName, " Description: ", analyticEvent.description);
            }
          }
        }));

        if (!responseMsg.IsOk())
        {
          DebugTrace.Error("Honeywell", UnitGuid, HoneywellHelpers.BuildErrorString(responseMsg, "Cannot receive analytic events."));
          responseMsg.ResetToOkStatus();
        }
      }
    }

    /// <summary>
    /// Clearing the flag ends the event loop only after its current pull returns.
    /// </summary>
    public override IEnumerator<ITask> Stop()
    {
      m_receiveEvents = false;
      yield break;
    }

    /// <summary>
    /// Builds the stream URI by using the stream's TokenString as a format string with the unit's
    /// IPv4 address as {0}. If the entity or token is missing, the response still reports OK, with
    /// no Uri or with a Uri that has no value.
    /// </summary>
    public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
    {
      EntityCaps streamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

      var responseParams = (OnCommand)responseMsg.ResponseParams;

      if (streamCaps != null)
      {
        var uriParam = new ParamValuePairResponse();
        uriParam.ParamEnum = ParameterType.Uri;

        if (streamCaps.InternalParams.Contains(ParameterType.TokenString))
        {
          uriParam.Value = string.Format(streamCaps.InternalParams[ParameterType.TokenString].Value, m_connectParams.IPv4);
        }

        responseParams.Params.Add(uriParam);
      }

      responseParams.StatusCode = StatusCode.OK;
      yield break;
    }

    public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
    {
      // The GUID may name the unit itself or any sub-entity; only video-stream entities are
      // configured, and other types return without touching the response.
      EntityCaps currentEntityCaps = (m_Caps.Guid == setConfigParams.EntityGuid) ? Caps : Caps.GetSubEntityCapsFromGuid(setConfigParams.EntityGuid);

      if (currentEntityCaps != null)
      {
        switch (currentEntityCaps.Type)
        {
          case EntityType.VideoStream:
            yield return new SafeIterativeTask(() => DoSetConfig_VideoStream(responseMsg, setConfigParams, currentEntityCaps));
            break;
        }
      }
    }

    private IEnumerator<ITask> DoSetConfig_VideoStream(ResponseMsg responseMsg, SetConfigParams setConfigParams, EntityCaps streamCaps)
    {
      // A request that carries MotionDetection is handled entirely as a motion-zone update; no
      // other parameters in it are applied to the stream.
      if (setConfigParams.Params.Contains(ParameterType.MotionDetection))
      {
        yield return new SafeIterativeTask(() => DoSetConfig_HardwareMotionDetection(responseMsg, setConfigParams));
        yield break;
      }

      // Created on first use, so a stream's first request starts from an empty stored
      // configuration.
      var currentConfiguration = m_currentConfiguration.GetOrAdd(streamCaps.Guid, entityGuid => new ParamValuePairContainer());

      var channel = new HoneywellMessageChannel(m_connectParams, m_bufferPool);

      CodecParams codecParams = null;

      yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, (CodecParams returnedCodecParams) =>
      {
        codecParams = returnedCodecParams;
      }));

      // Stream Number is one-based while the presentation list is zero-based, so stream 2 needs at
      // least 2 presentations and uses index 1.
      if (responseMsg.IsOk() && codecParams != null && codecParams.PresentationList.LongLength >= streamCaps.Number)
      {
        bool isValid = false;
        var presentation = codecParams.PresentationList[(int)streamCaps.NumberZeroBased];
        if (presentation != null && presentation.VideoStream != null)
        {
          var videoStream = presentation.VideoStream;

          // New values overwrite the stored ones first; then the whole stored set is applied to
          // the freshly read codec block.
          foreach (var param in (List<ParamValuePair>)setConfigParams.Params)
          {
            currentConfiguration.UpdateOrAdd(param.ParamEnum, param.Value);
          }

          foreach (var param in (List<ParamValuePair>)currentConfiguration)
          {
            switch (param.ParamEnum)
            {
              case ParameterType.VideoResolution:
                // Accepts either case of X, e.g. "1280x720" gives width 1280 and height 720;
                // values with fewer than two parts are ignored.
                var resolution = param.Value.Split('X', 'x');
                int width, height;
                if (resolution.Length >= 2 && int.TryParse(resolution[0], out width) && int.TryParse(resolution[1], out height))
                {
                  videoStream.Resolution.width = width;
                  videoStream.Resolution.height = height;

                  isValid = true;
                }
                break;
              case ParameterType.DefaultFrameRate:
                int frameRate = 0;
                if (param.TryGetIntValue(ref frameRate))
                {
                  videoStream.FPS = frameRate;

                  isValid = true;
                }
                break;
              case ParameterType.EnableVariableBitRate:
                bool isVbr = false;
                if (param.TryGetBoolValue(ref isVbr))
                {
                  videoStream.bitRate.BitRateMode = isVbr ? "VBR" : "CBR";

                  isValid = true;
                }
                break;
              case ParameterType.AutomaticIFrameRate:
                int gop = 0;
                if (param.TryGetIntValue(ref gop))
                {
                  videoStream.GOP.MaxGOP = gop;

                  isValid = true;
                }
                break;
              case ParameterType.CompressionRatioPercentage:
                int percent = 0;
                if (m_compressionRatioList != null && m_compressionRatioList.Any() && param.TryGetIntValue(ref percent))
                {
                  // The 0–100 percentage is mapped onto the list positions 0 to Count-1 and the
                  // device value stored at that position is sent.
                  var index = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(extMin: 0, extMax: 100, drvMin: 0, drvMax: m_compressionRatioList.Count - 1, value: percent);
                  videoStream.CompressionRatio = m_compressionRatioList[index];
                  isValid = true;
                }
                break;
              case ParameterType.VideoBitrate:
                int bitRate = 0;
                if (param.TryGetIntValue(ref bitRate))
                {
                  // Kbps from the client become bps; both fields are filled here and
                  // ApplyStreamsRestrictions later clears the one the bit-rate mode does not use.
                  bitRate *= 1000;
                  videoStream.bitRate.MaxBitRate = bitRate;
                  videoStream.bitRate.VideoBitRate = bitRate;
                }
                isValid = true;
                break;
            }
          }
        }

        // When no stored parameter could be applied, nothing is written and the response keeps the
        // status of the read.
        if (!isValid)
        {
          yield break;
        }

        // Restrictions run across every presentation, not only the edited stream, because the
        // whole codec block is written back together.
        ApplyStreamsRestrictions(codecParams, streamCaps.ParentCaps);

        yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, codecParams, (CodecParams returnedCodecParams) => { }));

        if (!responseMsg.IsOk())
        {
          DebugTrace.Error("Honeywell", UnitGuid, HoneywellHelpers.BuildErrorString(responseMsg, "Cannot set stream config."));
          // A rejected write is reported as an invalid parameter rather than a connection error.
          responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter;
        }
      }
    }

    private IEnumerator<ITask> DoSetConfig_HardwareMotionDetection(ResponseMsg responseMsg, SetConfigParams setConfigParams)
    {
      var channel = new HoneywellMessageChannel(m_connectParams, m_bufferPool);

      LocalDeviceConfiguration deviceConfig = null;

      yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, (LocalDeviceConfiguration returnedDeviceConfig) =>
      {
        deviceConfig = returnedDeviceConfig;
      }));

      if (responseMsg.IsOk())
      {
        // Parameters are grouped by their one-based zone number; parameters without a number are
        // ignored.
        var zoneGroups = setConfigParams.Params.Where(p => p.NumSpecified).GroupBy(p => p.Num);
        foreach (var zoneGroup in zoneGroups)
        {
          var zoneIndex = zoneGroup.Key - 1; //zero based vs one based
          var zoneConfig = zoneGroup.ToList();
          // The zone index is not checked against MDLIST, so a number outside the device's zone
          // list would throw here.
          ApplyMotionZoneConfig(zoneConfig, deviceConfig.MDLIST[zoneIndex]);
        }

        // The full device configuration is written back, so zones that were not named keep the
        // values just read.
        yield return new SafeIterativeTask(() => channel.SendMessage(responseMsg, deviceConfig, (LocalDeviceConfiguration returnedDeviceConfig) =>
        {
        }));

        if (!responseMsg.IsOk())
        {
          DebugTrace.Error("Honeywell", UnitGuid, HoneywellHelpers.BuildErrorString(responseMsg, "Cannot set motion detection config."));
          responseMsg.ResponseParams.StatusCode = StatusCode.InvalidParameter; // Throw it as Bad Request like HTTP does and does not fail
        }
      }
      else
      {
        DebugTrace.Error("Honeywell", UnitGuid, HoneywellHelpers.BuildErrorString(responseMsg, "Cannot get motion detection config."));
      }
    }

    /// <summary>
    /// Applies one zone's requested parameters onto the device zone entry in place; unknown
    /// parameter types and unparsable values are skipped.
    /// </summary>
    private void ApplyMotionZoneConfig(List<ParamValuePair> motionConfigPairs, LocalDeviceConfigurationMDLISTMD motionZoneConfig)
    {
      foreach (var param in motionConfigPairs)
      {
        var paramEnum = param.ParamEnum;
        switch (paramEnum)
        {
          case ParameterType.MotionZoneEnabled:
            bool isEnabled = false;
            if (param.TryGetBoolValue(ref isEnabled))
            {
              motionZoneConfig.MDEN = (isEnabled) ? 1 : 0;
            }
            break;
          case ParameterType.MotionZone:
            double left, top, right, bottom;
            // Expects four invariant-culture numbers in the order top, left, bottom, right, each
            // in 0–1. Position is mapped to 1–100 and the width and height differences to 1–99.
            var zoneStrings = (param.Value ?? string.Empty).Split(',');

            if (zoneStrings.Length == 4 &&
              double.TryParse(zoneStrings[0], NumberStyles.Any, CultureInfo.InvariantCulture, out top) &&
              double.TryParse(zoneStrings[1], NumberStyles.Any, CultureInfo.InvariantCulture, out left) &&
              double.TryParse(zoneStrings[2], NumberStyles.Any, CultureInfo.InvariantCulture, out bottom) &&
              double.TryParse(zoneStrings[3], NumberStyles.Any, CultureInfo.InvariantCulture, out right))
            {
              motionZoneConfig.MDX = (int)MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, 1, 100, left);
              motionZoneConfig.MDY = (int)MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, 1, 100, top);
              motionZoneConfig.MDW = (int)MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, 1, 99, right - left);
              motionZoneConfig.MDH = (int)MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, 1, 99, bottom - top);
            }
            break;
          case ParameterType.MotionZoneSensitivity:
            double sensitivity = 0.0;
            if (param.TryGetDoubleValue(ref sensitivity))
            {
              // A 0–100 sensitivity is mapped onto 0–2 and rounded to pick one of three fixed
              // device levels, so 0 selects the first entry and 100 the last.
              var sensitivityIndex = (int)Math.Round(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, 0, 2, sensitivity));
              int[] sensitivityValues = { 20, 50, 80 };
              motionZoneConfig.MDSEN = sensitivityValues[sensitivityIndex];
            }
            break;
        }
      }
    }

    /// <summary>
    /// Adjusts every presentation so the codec block passes device validation before it is written.
    /// </summary>
    private void ApplyStreamsRestrictions(CodecParams codecParams, EntityCaps encoderCaps)
    {
      for (int i = 0; i < codecParams.PresentationList.Length; i++)
      {
        // Stream entities are numbered from 1, matching presentation index i + 1.
        var streamCaps = encoderCaps.GetSubEntityCaps(EntityType.VideoStream, i + 1);

        var videoStream = codecParams.PresentationList[i].VideoStream;

        // Hardcoding for 480p substream. Device cannot handle it at higher framerate
        if (i == 1 && videoStream.Resolution.width >= 640)
        {
          videoStream.FPS = Math.Min(videoStream.FPS, 15);
        }

        // Only one can be set, or validation fails
        if (string.Equals(videoStream.bitRate.BitRateMode, "VBR", StringComparison.InvariantCultureIgnoreCase))
        {
          // In VBR mode the maximum bit rate is kept; in CBR mode the fixed video bit rate is
          // kept.
          videoStream.bitRate.VideoBitRate = -1;
        }
        else
        {
          videoStream.bitRate.MaxBitRate = -1;
        }

        // The maximum GOP is clamped into the stream's advertised I-frame range. For example, with
        // a range of 2–60, a request of 100 becomes 60 and a request of 1 becomes 2; if either
        // bound is missing, the value is left as is.
        int minGOP = 0;
        int maxGOP = 0;
        ParamValuePair minGOPParam = null;
        ParamValuePair maxGOPParam = null;

        if (streamCaps != null && videoStream.GOP != null &&
          streamCaps.Params.TryGetValue(ParameterType.MinAutomaticIFrameRate, out minGOPParam) && minGOPParam.TryGetIntValue(ref minGOP) &&
          streamCaps.Params.TryGetValue(ParameterType.MaxAutomaticIFrameRate, out maxGOPParam) && maxGOPParam.TryGetIntValue(ref maxGOP))
        {
          videoStream.GOP.MaxGOP = Math.Min(Math.Max(videoStream.GOP.MaxGOP, minGOP), maxGOP);
        }
      }
    }
  }
}
#pragma warning restore 1591
