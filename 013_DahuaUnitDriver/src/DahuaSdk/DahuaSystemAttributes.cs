using static DahuaUnitDriver.DahuaSdk.DahuaNetSdk;

namespace DahuaUnitDriver.DahuaSdk
{
  public class DahuaSystemAttributes
  {
    private DHDEV_SYSTEM_ATTR_CFG m_systemAttributes;

    public DahuaSystemAttributes(DHDEV_SYSTEM_ATTR_CFG systemAttributes)
    {
      m_systemAttributes = systemAttributes;
    }

    // The number of video input channels.
    public int NbVideoEncoder
    {
      get { return m_systemAttributes.byVideoCaptureNum; }
    }

    /// <summary>
    /// Takes the highest stream bit set: 0x04 gives 3 streams, else 0x02 gives 2, else 1.
    /// </summary>
    public int NbVideoStream
    {
      get
      {
        var nbStream = 1;

        // 3 streams.
        // Main, extra assist 1, extra assist 2.
        if ((m_systemAttributes.stDspEncodeCap.dwStreamCap & 0x00000004) != 0)
        {
          nbStream = 3;
        }
        // 2 streams.
        // Main, extra assist 1.
        else if ((m_systemAttributes.stDspEncodeCap.dwStreamCap & 0x00000002) != 0)
        {
          nbStream = 2;
        }
        else
        {
          nbStream = 1;
        }

        return nbStream;
      }
    }

    // The number of audio input channels.
    public int NbAudioEncoder
    {
      get { return m_systemAttributes.byAudioCaptureNum; }
    }

    // The number of audio output channels.
    public int NbAudioDecoder
    {
      get { return m_systemAttributes.byDecodeChanNum; }
    }

    // Number of alarm input channels.
    public int NbInputPin
    {
      get { return m_systemAttributes.byAlarmInNum; }
    }

    // Number of alarm output channels.
    public int NbOutputPin
    {
      get { return m_systemAttributes.byAlarmOutNum; }
    }

    // DVR type, " DVR", "HD_DVR" etc.
    public string DeviceName
    {
      get { return m_systemAttributes.szDevType; }
    }

    // Is the device an NVR (Dahua)?
    public bool IsNvr
    {
      // Device type code 31 marks an NVR.
      get { return m_systemAttributes.byDevType == 31; }
    }

    // Supported resolutions for main stream.
    public Resolution SupportedResolutions
    {
      // Bit mask of supported sizes, cast directly to the Resolution flags.
      get { return (Resolution)m_systemAttributes.stDspEncodeCap.dwImageSizeMask; }
    }

    // The video standard of this device.
    public string VideoStandard
    {
      // PAL or NTSC
      get
      {
        // Any standard code other than 1 is treated as PAL.
        var videoStd = "pal";

        if (m_systemAttributes.byVideoStandard == 1)
        {
          videoStd = "ntsc";
        }

        return videoStd;
      }
    }

    // Is PAL supported?
    public bool PalSupported
    {
      get { return (m_systemAttributes.stDspEncodeCap.dwVideoStandardMask & 0x00000001) != 0; }
    }

    // Is NTSC supported?
    public bool NtscSupported
    {
      get { return (m_systemAttributes.stDspEncodeCap.dwVideoStandardMask & 0x00000002) != 0; }
    }

    // Get the supported resolutions per stream.
    public Resolution GetStreamResolutions(int channel, int stream)
    {
      if (stream == 0)
      {
        return SupportedResolutions;
      }

      return (Resolution)m_systemAttributes.stDspEncodeCap.dwImageSizeMask_Assi[stream - 1];
    }
  }
}
