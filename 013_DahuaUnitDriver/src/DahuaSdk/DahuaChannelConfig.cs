// Types of 013 that the first commit uses and does not hold, written from their callers in
// DahuaNetSdkClient and DahuaUnit: the channel (encoder) configuration in its new and old SDK
// forms, the colour configuration, the talk-back audio caps and three SDK indexes.
using System.Collections.Generic;
using System.Linq;
using UnitDriverCommon;
using static DahuaUnitDriver.DahuaSdk.DahuaNetSdk;

namespace DahuaUnitDriver.DahuaSdk
{
  /// <summary>Index into NET_STREAM_CFG_CAPS.nIndivResolutionNums (64 resolutions per entry).</summary>
  public enum EM_REAL_PRODUCTION_EXINFO
  {
    EM_ENCODE_REAL_RESOLUTION = 0,
  }

  /// <summary>CLIENT_QuerySystemInfo type of DH_DEV_ENABLE_INFO (the SDK's ABILITY_DEVALL_INFO).</summary>
  public enum EM_PARMCONFIG_TYPE
  {
    /// <summary>
    /// The value comes from DH_SYS_ABILITY, so casting gives the SDK's number unchanged.
    /// </summary>
    EM_PARMCONFIG_GET_DEV_ENABLE_INFO = DH_SYS_ABILITY.ABILITY_DEVALL_INFO,
  }

  /// <summary>Index into DH_DEV_ENABLE_INFO.IsFucEnable: the JSON (new) configuration protocol.</summary>
  public enum EM_NEW_FUNCTION
  {
    SUPPORT_NEW_ENCODECFG = DH_DEVICE_FUNCTION.EN_JSON_CONFIG,
  }

  /// <summary>Stream 0 is the main stream, stream n the extra stream n-1 (as in the caps code).</summary>
  public class DahuaChannelConfigNew : IDahuaChannelConfig
  {
    /// <summary>
    /// Setters change this field, and ChannelConfig hands it out to be written back to the unit.
    /// </summary>
    private CFG_ENCODE_INFO m_config;

    public DahuaChannelConfigNew(int channel, CFG_ENCODE_INFO config)
    {
      Channel = channel;
      m_config = config;
    }

    public int Channel { get; }

    public CFG_ENCODE_INFO ChannelConfig { get { return m_config; } }

    /// <summary>
    /// The getter reads main entry 0 only. The setter writes every main entry and sets
    /// abAudioFormat and abCompression to true along with the value.
    /// </summary>
    public byte AudioFormat
    {
      // The byte cast keeps only the low 8 bits of the enum value.
      get { return (byte)m_config.stuMainStream[0].stuAudioFormat.emCompression; }
      set
      {
        for (int i = 0; i < m_config.stuMainStream.Length; i++)
        {
          m_config.stuMainStream[i].abAudioFormat = true;
          m_config.stuMainStream[i].stuAudioFormat.abCompression = true;
          m_config.stuMainStream[i].stuAudioFormat.emCompression = (CFG_AUDIO_FORMAT)value;
        }
      }
    }

    /// <summary>
    /// Sets both abAudioEnable and bAudioEnable on every main stream entry.
    /// </summary>
    public void EnableAudio()
    {
      for (int i = 0; i < m_config.stuMainStream.Length; i++)
      {
        m_config.stuMainStream[i].abAudioEnable = true;
        m_config.stuMainStream[i].bAudioEnable = true;
      }
    }

    /// <summary>
    /// Stream 0 reads stuMainStream[0], and stream n reads stuExtraStream[n-1], so stream 2 reads
    /// stuExtraStream[1]. An index outside the array throws IndexOutOfRangeException.
    /// </summary>
    public IDahuaStreamConfig GetStreamConfig(int streamNum)
    {
      var opt = streamNum == 0 ? m_config.stuMainStream[0] : m_config.stuExtraStream[streamNum - 1];
      return new DahuaStreamConfigNew(streamNum, opt);
    }

    /// <summary>
    /// The cast requires DahuaStreamConfigNew, so an old-form config throws InvalidCastException.
    /// The index rule matches GetStreamConfig, so a get followed by a set writes back the same
    /// slot.
    /// </summary>
    public void SetStreamConfig(IDahuaStreamConfig streamConfig)
    {
      var config = (DahuaStreamConfigNew)streamConfig;
      if (config.StreamNumber == 0)
        m_config.stuMainStream[0] = config.StreamConfig;
      else
        m_config.stuExtraStream[config.StreamNumber - 1] = config.StreamConfig;
    }
  }

  public class DahuaChannelConfigOld : IDahuaChannelConfig
  {
    private DHDEV_CHANNEL_CFG m_config;

    public DahuaChannelConfigOld(int channel, DHDEV_CHANNEL_CFG config)
    {
      Channel = channel;
      m_config = config;
    }

    public int Channel { get; }

    public DHDEV_CHANNEL_CFG ChannelConfig { get { return m_config; } }

    /// <summary>
    /// The getter reads wFormatTag of main option 0. The setter writes every main option.
    /// </summary>
    public byte AudioFormat
    {
      get { return m_config.stMainVideoEncOpt[0].wFormatTag; }
      set
      {
        for (int i = 0; i < m_config.stMainVideoEncOpt.Length; i++)
          m_config.stMainVideoEncOpt[i].wFormatTag = value;
      }
    }

    public void EnableAudio()
    {
      // byAudioEnable is a flag byte, and 1 is written to every main option.
      for (int i = 0; i < m_config.stMainVideoEncOpt.Length; i++)
        m_config.stMainVideoEncOpt[i].byAudioEnable = 1;
    }

    public IDahuaStreamConfig GetStreamConfig(int streamNum)
    {
      // Stream 0 reads stMainVideoEncOpt[0], and stream n reads stAssiVideoEncOpt[n-1].
      // Out-of-range numbers throw.
      var opt = streamNum == 0 ? m_config.stMainVideoEncOpt[0] : m_config.stAssiVideoEncOpt[streamNum - 1];
      return new DahuaStreamConfigOld(streamNum, opt);
    }

    public void SetStreamConfig(IDahuaStreamConfig streamConfig)
    {
      // Requires DahuaStreamConfigOld and writes back by the same index rule as GetStreamConfig.
      var config = (DahuaStreamConfigOld)streamConfig;
      if (config.StreamNumber == 0)
        m_config.stMainVideoEncOpt[0] = config.StreamConfig;
      else
        m_config.stAssiVideoEncOpt[config.StreamNumber - 1] = config.StreamConfig;
    }
  }

  /// <summary>Colour of the channel's first time period, the one the unit applies all day.</summary>
  public class DahuaColorConfig
  {
    private AV_CFG_ChannelVideoColor m_config;

    public DahuaColorConfig(int channel, AV_CFG_ChannelVideoColor config)
    {
      Channel = channel;
      m_config = config;
    }

    public int Channel { get; }

    public AV_CFG_ChannelVideoColor ColorConfig { get { return m_config; } }

    /// <summary>
    /// All four properties read and write stuColor[0] only, so stuColor must hold at least one
    /// entry. Other periods are left as they are.
    /// </summary>
    public int Brightness { get { return m_config.stuColor[0].nBrightness; } set { m_config.stuColor[0].nBrightness = value; } }
    public int Contrast { get { return m_config.stuColor[0].nContrast; } set { m_config.stuColor[0].nContrast = value; } }
    public int Hue { get { return m_config.stuColor[0].nHue; } set { m_config.stuColor[0].nHue = value; } }
    public int Saturation { get { return m_config.stuColor[0].nSaturation; } set { m_config.stuColor[0].nSaturation = value; } }
  }

  /// <summary>The talk-back codecs the unit lists, as the platform's codec names.</summary>
  public class DahuaAudioCaps
  {
    private readonly DHDEV_TALKFORMAT_LIST m_formats;

    public DahuaAudioCaps(DHDEV_TALKFORMAT_LIST formats)
    {
      m_formats = formats;
    }

    public string GetSupportedAudioFormat()
    {
      var names = new List<string>();
      // The count is 0 when the array is null, otherwise the smaller of nSupportNum and the array
      // length. A negative nSupportNum runs no iterations.
      int count = m_formats.type == null ? 0 : System.Math.Min(m_formats.nSupportNum, m_formats.type.Length);
      for (int i = 0; i < count; i++)
      {
        switch (m_formats.type[i].encodeType)
        {
          case DH_TALK_CODING_TYPE.DH_TALK_G711a:
          // G711a and G711u give the same name, and codings without a case are skipped. Distinct
          // keeps first-seen order, so [G711u, AAC, G711a] yields AudioStreamCodecG711 then
          // AudioStreamCodecAAC.
          case DH_TALK_CODING_TYPE.DH_TALK_G711u:
            names.Add(XmlInterfaceHelpers.AudioStreamCodecG711);
            break;
          case DH_TALK_CODING_TYPE.DH_TALK_G726:
            names.Add(XmlInterfaceHelpers.AudioStreamCodecG726);
            break;
          case DH_TALK_CODING_TYPE.DH_TALK_AAC:
            names.Add(XmlInterfaceHelpers.AudioStreamCodecAAC);
            break;
        }
      }
      return string.Join(",", names.Distinct());
    }
  }
}
