/*
 * Adapts two SDK video encoder structures to one IDahuaStreamConfig interface, so callers can edit
 * resolution, frame rate, bit rate, quality and rate control the same way. DahuaStreamConfigNew
 * stores resolution as width and height, while DahuaStreamConfigOld stores it as a resolution id,
 * and both convert through DahuaHelpers. Edits change only the wrapped field, which callers read
 * back through StreamConfig. ValidateBitRate reads the current resolution and frame rate, so it
 * belongs after SetResolution and the FrameRate assignment.
 */
using static DahuaUnitDriver.DahuaSdk.DahuaNetSdk;

namespace DahuaUnitDriver.DahuaSdk
{
  public enum BitRateControl
  {
    Cbr,
    Vbr
  }

  public interface IDahuaStreamConfig
  {
    int StreamNumber { get; }

    byte ResolutionId { get; }

    byte FrameRate { get; set; }

    ushort BitRate { get; set; }

    byte ImageQuality { get; set; }

    BitRateControl BitRateControl { get; set; }

    void SetResolution(string resolution, bool isNTSC);

    void ValidateBitRate(bool ntsc);
  }

  /// <summary>
  /// Wraps a CFG_VIDEOENC_OPT, whose resolution lives in separate width and height fields.
  /// </summary>
  internal class DahuaStreamConfigNew : IDahuaStreamConfig
  {
    private const int MaxBitRate = 8192;
    private readonly int m_streamNum;
    private CFG_VIDEOENC_OPT m_streamConfig;

    public int StreamNumber
    {
      get { return m_streamNum; }
    }

    public CFG_VIDEOENC_OPT StreamConfig
    {
      get { return m_streamConfig; }
    }

    public byte ResolutionId
    {
      get
      {
        // Builds a string like "1280x720" and looks it up first with true and then with false. An
        // id of 0 from both lookups is returned as it is.
        var resolution = m_streamConfig.stuVideoFormat.nWidth + "x" + m_streamConfig.stuVideoFormat.nHeight;

        var resolutionId = DahuaHelpers.GetResolutionId(resolution, true);
        if (resolutionId == 0)
        {
          resolutionId = DahuaHelpers.GetResolutionId(resolution, false);
        }

        return resolutionId;
      }
    }

    public byte FrameRate
    {
      get { return (byte)m_streamConfig.stuVideoFormat.nFrameRate; }
      set
      {
        m_streamConfig.stuVideoFormat.nFrameRate = value;
        // The I-frame interval follows the frame rate at twice its value, e.g. 25 fps gives 50.
        m_streamConfig.stuVideoFormat.nIFrameInterval = value * 2;
      }
    }

    public ushort BitRate
    {
      get { return (ushort)m_streamConfig.stuVideoFormat.nBitRate; }
      set { m_streamConfig.stuVideoFormat.nBitRate = value; }
    }

    public byte ImageQuality
    {
      get { return (byte)m_streamConfig.stuVideoFormat.emImageQuality; }
      set { m_streamConfig.stuVideoFormat.emImageQuality = (CFG_IMAGE_QUALITY)value; }
    }

    public BitRateControl BitRateControl
    {
      get
      {
        // Any control value other than CBR reads as Vbr.
        return m_streamConfig.stuVideoFormat.emBitRateControl == CFG_BITRATE_CONTROL.CFG_BITRATE_CBR
                 ? BitRateControl.Cbr
                 : BitRateControl.Vbr;
      }

      set
      {
        m_streamConfig.stuVideoFormat.emBitRateControl = value == BitRateControl.Cbr
                                                           ? CFG_BITRATE_CONTROL.CFG_BITRATE_CBR
                                                           : CFG_BITRATE_CONTROL.CFG_BITRATE_VBR;
      }
    }

    public DahuaStreamConfigNew(int streamNum, CFG_VIDEOENC_OPT streamConfig)
    {
      m_streamNum = streamNum;
      m_streamConfig = streamConfig;
    }

    public void SetResolution(string resolution, bool isNTSC)
    {
      // Text without exactly one 'x' is ignored. "1280x" splits into two parts, and int.Parse then
      // throws on the empty one.
      var resolutionSplitted = resolution.Split(new[] { 'x' });

      if (resolutionSplitted.Length == 2)
      {
        m_streamConfig.stuVideoFormat.nWidth = int.Parse(resolutionSplitted[0]);
        m_streamConfig.stuVideoFormat.nHeight = int.Parse(resolutionSplitted[1]);
      }
    }

    public void ValidateBitRate(bool ntsc)
    {
      // The result replaces BitRate, so a value set earlier is checked again against the current
      // dimensions and frame rate.
      BitRate = DahuaHelpers.GetCorrectBitRate(MaxBitRate, BitRate, m_streamConfig.stuVideoFormat.nWidth,
                                               m_streamConfig.stuVideoFormat.nHeight, FrameRate);
    }
  }

  public class DahuaStreamConfigOld : IDahuaStreamConfig
  {
    private const int MaxBitRate = 8192;
    private readonly int m_streamNum;
    private DH_VIDEOENC_OPT m_streamConfig;

    public int StreamNumber
    {
      get { return m_streamNum; }
    }

    public DH_VIDEOENC_OPT StreamConfig
    {
      get { return m_streamConfig; }
    }

    public byte ResolutionId
    {
      get { return m_streamConfig.byImageSize; }
      set { m_streamConfig.byImageSize = value; }
    }

    public byte FrameRate
    {
      get { return m_streamConfig.byFramesPerSec; }
      set { m_streamConfig.byFramesPerSec = value; }
    }

    public ushort BitRate
    {
      get { return m_streamConfig.wLimitStream; }
      set { m_streamConfig.wLimitStream = value; }
    }

    public byte ImageQuality
    {
      get { return m_streamConfig.byImageQlty; }
      set { m_streamConfig.byImageQlty = value; }
    }

    public BitRateControl BitRateControl
    {
      get
      {
        // 0 means CBR, and any other byte reads as Vbr.
        return m_streamConfig.byBitRateControl == 0 ? BitRateControl.Cbr : BitRateControl.Vbr;
      }

      set
      {
        m_streamConfig.byBitRateControl = (byte)(value == BitRateControl.Cbr
                                                   ? 0
                                                   : 1);
      }
    }

    public DahuaStreamConfigOld(int streamNum, DH_VIDEOENC_OPT streamConfig)
    {
      m_streamNum = streamNum;
      m_streamConfig = streamConfig;
    }

    public void SetResolution(string resolution, bool isNTSC)
    {
      // Only the id is stored, so ValidateBitRate later needs the same video standard flag to turn
      // it back into dimensions.
      m_streamConfig.byImageSize = DahuaHelpers.GetResolutionId(resolution, isNTSC);
    }

    public void ValidateBitRate(bool ntsc)
    {
      var resX = 0;
      var resY = 0;

      // Turns the stored id back into pixel dimensions, both starting from zero, before the bit
      // rate check.
      DahuaHelpers.GetResolutionDimensionsFromId(ResolutionId, ntsc, ref resX, ref resY);

      BitRate = DahuaHelpers.GetCorrectBitRate(MaxBitRate, BitRate, resX, resY, FrameRate);
    }
  }
}
