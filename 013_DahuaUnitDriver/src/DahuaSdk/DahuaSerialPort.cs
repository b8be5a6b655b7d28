/*
 * Opens a transparent serial channel on a logged-in device through the native SDK and relays bytes
 * both ways. Callers first set the port type, baud rate, parity, stop bits and data bits, directly
 * or from strings through the Set methods, and then call Connect with a login id. The channel id
 * the SDK returns also serves as the connected flag. SendData copies bytes into unmanaged memory
 * for the SDK, while incoming bytes arrive through the native callback and are raised as
 * SerialPortDataReceived. Disconnect destroys the channel and resets the id to zero.
 */
using System;
using System.Runtime.InteropServices;
using static DahuaUnitDriver.DahuaSdk.DahuaNetSdk;
using NetSDK = DahuaUnitDriver.DahuaSdk.DahuaNetSdk;
using UnitDriverBase;

namespace DahuaUnitDriver.DahuaSdk
{
  public class DahuaSerialPort
  {
    public enum DahuaSerialPortType
    {
      RS232 = 0,
      RS485 = 1
    };

    public enum DahuaBaudRate
    {
      Baud1200 = 1,
      Baud2400 = 2,
      Baud4800 = 3,
      Baud9600 = 4,
      Baud19200 = 5,
      Baud38400 = 6,
      Baud57600 = 7,
      Baud115200 = 8
    };

    public enum DahuaParity
    {
      Odd = 1,
      Even = 2,
      None = 3
    };

    public enum DahuaStopBits
    {
      One = 1,
      OnePointFive = 2,
      Two = 3
    };

    public delegate void OnDataReceived(byte[] data);

    public event OnDataReceived SerialPortDataReceived;
    /// <summary>
    /// Keeping the callback delegate in a field holds a reference for as long as this object lives,
    /// so the garbage collector cannot reclaim it while native code may still call it.
    /// </summary>
    private readonly fTransComCallBack m_serialPortCallBack;

    private int m_serialPortId;

    public bool Connected
    {
      get { return m_serialPortId != 0; }
    }

    public DahuaSerialPortType SerialPortType { get; set; }
    public DahuaBaudRate BaudRate { get; set; }
    public DahuaParity Parity { get; set; }
    public DahuaStopBits StopBits { get; set; }
    public uint DataBits { get; set; }

    public DahuaSerialPort()
    {
      m_serialPortId = 0;
      m_serialPortCallBack = SerialPortCallback;
    }

    public bool Connect(int loginId)
    {
      if (!Connected)
      {
        // The enum values are passed as raw numbers, so their declared numbering (e.g. Baud9600 =
        // 4) is what the SDK receives. A zero return leaves the port disconnected.
        m_serialPortId = NetSDK.CLIENT_CreateTransComChannel(loginId, (int)SerialPortType, (uint)BaudRate, DataBits,
                                                             (uint)StopBits, (uint)Parity, m_serialPortCallBack,
                                                             IntPtr.Zero);

        if (!Connected)
        {
          NetSDK.TraceLastError("Failed to connect to serial port.");
        }
      }

      // Returns true without opening a new channel when the port is already connected.
      return Connected;
    }

    public void Disconnect()
    {
      if (m_serialPortId != 0)
      {
        NetSDK.CLIENT_DestroyTransComChannel(m_serialPortId);
        m_serialPortId = 0;
      }
    }

    public void SendData(byte[] data)
    {
      if (!Connected)
      {
        DebugTrace.Error("Dahua Driver", Guid.Empty, new[] { "Trying to send serial port data but it's not connected." });

        return;
      }

      var buffer = Marshal.AllocHGlobal(data.Length);
      Marshal.Copy(data, 0, buffer, data.Length);

      NetSDK.CLIENT_SendTransComData(m_serialPortId, buffer, (uint)data.Length);
      Marshal.FreeHGlobal(buffer);
    }

    private void SerialPortCallback(int lLoginID, int lTransComChannel, IntPtr pBuffer, uint dwBufLen, IntPtr dwUser)
    {
      // Copying the event to a local before the null check avoids a race where the last handler
      // unsubscribes between the check and the call.
      var dataReceived = SerialPortDataReceived;
      if (dataReceived != null)
      {
        dataReceived(DahuaHelpers.ConvertByteArray(pBuffer, dwBufLen));
      }

      DebugTrace.Info("Dahua Driver", Guid.Empty, new[]
                                      {
                                        string.Format("Dahua SDK serial port callback. LoginID: {0} PortChannelID: {1}",
                                                      lLoginID, lTransComChannel)
                                      });
    }

    public void SetSerialType(string serialType)
    {
      // Matching is exact and case-sensitive. Unknown strings leave SerialPortType unchanged, and
      // "rs485-2" is the only text mapped to RS485.
      if (serialType == "rs232")
      {
        SerialPortType = DahuaSerialPortType.RS232;
      }
      else if (serialType == "rs485-2")
      {
        SerialPortType = DahuaSerialPortType.RS485;
      }
    }

    public void SetBaudRate(string baudRate)
    {
      // Any text other than the eight listed rates leaves BaudRate unchanged.
      if (baudRate == "1200")
      {
        BaudRate = DahuaBaudRate.Baud1200;
      }
      else if (baudRate == "2400")
      {
        BaudRate = DahuaBaudRate.Baud2400;
      }
      else if (baudRate == "4800")
      {
        BaudRate = DahuaBaudRate.Baud4800;
      }
      else if (baudRate == "9600")
      {
        BaudRate = DahuaBaudRate.Baud9600;
      }
      else if (baudRate == "19200")
      {
        BaudRate = DahuaBaudRate.Baud19200;
      }
      else if (baudRate == "38400")
      {
        BaudRate = DahuaBaudRate.Baud38400;
      }
      else if (baudRate == "57600")
      {
        BaudRate = DahuaBaudRate.Baud57600;
      }
      else if (baudRate == "115200")
      {
        BaudRate = DahuaBaudRate.Baud115200;
      }
    }

    public void SetParity(string parity)
    {
      if (parity == "none")
      {
        Parity = DahuaParity.None;
      }
      else if (parity == "even")
      {
        Parity = DahuaParity.Even;
      }
      else if (parity == "odd")
      {
        Parity = DahuaParity.Odd;
      }
    }

    public void SetStopBits(string stopBits)
    {
      if (stopBits == "1")
      {
        StopBits = DahuaStopBits.One;
      }
      else if (stopBits == "1.5")
      {
        StopBits = DahuaStopBits.OnePointFive;
      }
      else if (stopBits == "2")
      {
        StopBits = DahuaStopBits.Two;
      }
    }

    public void SetDataBits(string dataBits)
    {
      // uint.Parse throws on null, non-numeric or negative text, where the other Set methods would
      // leave their value unchanged.
      DataBits = uint.Parse(dataBits);
    }
  }
}
