/*
 * Wraps a device network configuration structure and exposes the DHCP flags and IP settings of its
 * first Ethernet entry as properties. Setters change only the m_networkConfig field, and callers
 * read the updated structure back through NetworkConfig to use it.
 */
using static DahuaUnitDriver.DahuaSdk.DahuaNetSdk;

namespace DahuaUnitDriver.DahuaSdk
{
  public class DahuaNetworkConfig
  {
    public DHDEV_NET_CFG_EX NetworkConfig
    {
      get { return m_networkConfig; }
    }

    private DHDEV_NET_CFG_EX m_networkConfig;

    public DahuaNetworkConfig(DHDEV_NET_CFG_EX networkConfig)
    {
      m_networkConfig = networkConfig;
    }

    public bool DhcpSupported
    {
      // Bit 0x04 of bValid reports whether DHCP is available, and nothing here sets it.
      get { return (m_networkConfig.stEtherNet[0].bValid & 0x04) > 0; }
    }

    public bool Dhcp
    {
      get { return (m_networkConfig.stEtherNet[0].bValid & 0x02) > 0; }

      set
      {
        if (value)
        {
          m_networkConfig.stEtherNet[0].bValid |= 0x02;
        }
        else
        {
          // 0xFD clears only bit 0x02, so other flags such as the 0x04 capability bit stay set;
          // e.g. 0x06 becomes 0x04.
          m_networkConfig.stEtherNet[0].bValid &= 0xFD;
        }
      }
    }

    public string IpAddress
    {
      get { return m_networkConfig.stEtherNet[0].sDevIPAddr; }
      set { m_networkConfig.stEtherNet[0].sDevIPAddr = value; }
    }

    public string SubnetMask
    {
      get { return m_networkConfig.stEtherNet[0].sDevIPMask; }
      set { m_networkConfig.stEtherNet[0].sDevIPMask = value; }
    }

    public string DefaultGateway
    {
      get { return m_networkConfig.stEtherNet[0].sGatewayIP; }
      set { m_networkConfig.stEtherNet[0].sGatewayIP = value; }
    }    

    public string MacAddress
    {
      get { return m_networkConfig.stEtherNet[0].byMACAddr; }
    }
  }
}
