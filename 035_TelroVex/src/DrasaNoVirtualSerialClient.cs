using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace TelroVex
{
   public class DrasaNoVirtualSerialClient : VirtualSerialClient
   {
      //rs232
      public const string strSerialMode_rs232 = "rs232";

      //rs422
      public const string strSerialMode_rs422 = "rs422";

      //rs485-4 wire
      public const string strSerialMode_rs485_4 = "rs485-4";

      //rs485-2 wire
      public const string strSerialMode_rs485_2 = "rs485-2";

      //Parity
      public const string strParity_none = "none";
      public const string strParity_odd = "odd";
      public const string strParity_even = "even";

      //setting value offsets
      public const int nPortBitOffset = 16;

      public const int nDataBitOffset = 19;

      public const int nStopBitOffset = 20;

      public const int nParityBitOffset = 21;

      public const int nDuplexOffset = 23;

      private uint m_SerialPort = 0;
      private uint m_DataBits = 0;
      private uint m_StopBits = 0;
      private uint m_Parity = 0;
      private uint m_Duplex = 0;

      private const int m_negotiationPhaseResponseSize = 4;
      private byte[] m_negotiationPhaseResponse = new byte[m_negotiationPhaseResponseSize];
      private int m_numberOfBytesReceivedForNegociationPhaseResponse;

      #region Properties

      public uint DataBits
      {
         get
                {
                    switch (m_DataBits)
                    {
                        case 0:
                            return 8;
                        case 1:
                            return 7;
                        default:
                            return 0;
                    }
                }

         set
                {
                    uint current = m_DataBits;
                    switch (value)
                    {
                        case 7:
                            m_DataBits = 1;
                            break;
                        case 8:
                            m_DataBits = 0;
                            break;
                    }

                    if (m_DataBits != current)
                    {
                        m_RestartRequired = true;
                    }
                }
      }

      public string Parity
      {
         get
                {
                    switch (m_Parity)
                    {
                        case 0:
                            return strParity_none;
                        case 1:
                            return strParity_odd;
                        case 2:
                            return strParity_even;
                        default:
                            return string.Empty;
                    }
                }

         set
                {
                    uint current = m_Parity;
                    switch (value)
                    {
                        case strParity_none:
                            m_Parity = 0;
                            break;
                        case strParity_odd:
                            m_Parity = 1;
                            break;
                        case strParity_even:
                            m_Parity = 2;
                            break;
                    }
                    
                    if (m_Parity != current)
                    {
                        m_RestartRequired = true;
                    }
                }
      }

      public uint StopBits
      {
         get
                {
                    switch (m_StopBits)
                    {
                        case 0:
                            return 1;
                        case 1:
                            return 2;
                        default:
                            return 0;
                    }
                }

         set
                {
                    uint current = m_StopBits;
                    switch (value)
                    {
                        case 1:
                            m_StopBits = 0;
                            break;
                        case 2:
                            m_StopBits = 1;
                            break;
                    }

                    if (m_StopBits != current)
                    {
                        m_RestartRequired = true;
                    }

                }
      }

      public uint BaudRate
      {
         get
                {
                    //115200, 57600, 38400, 19200, 9600, 4800, 2400, 1200, 600, 300
                    switch (m_BaudRate)
                    {
                        case 1:
                            return 115200;
                        case 2:
                            return 57600;
                        case 3:
                            return 38400;
                        case 6:
                            return 19200;
                        case 12:
                            return 9600;
                        case 24:
                            return 4800;
                        case 48:
                            return 2400;
                        case 96:
                            return 1200;
                        case 192:
                            return 600;
                        case 384:
                            return 300;
                        default:
                            return 0;
                    }
                }

         set
                {
                    uint current = m_BaudRate;
                    switch (value)
                    {
                        case 115200:
                            m_BaudRate = 1;
                            break;
                        case 57600:
                        case 56600:
                            m_BaudRate = 2;
                            break;
                        case 38400:
                            m_BaudRate = 3;
                            break;
                        case 19200:
                            m_BaudRate = 6;
                            break;
                        case 9600:
                            m_BaudRate = 12;
                            break;
                        case 4800:
                            m_BaudRate = 24;
                            break;
                        case 2400:
                            m_BaudRate = 48;
                            break;
                        case 1200:
                            m_BaudRate = 96;
                            break;
                        case 600:
                            m_BaudRate = 192;
                            break;
                        case 300:
                            m_BaudRate = 384;
                            break;
                    }

                    if (m_BaudRate != current)
                    {
                        m_RestartRequired = true;
                    }
                }
      }

      public string SerialMode
      {
         get
                {
                    return m_SerialMode;
                }

         set
                {
                    uint currentSerialPort = m_SerialPort;
                    uint currentDuplex = m_Duplex;
                    switch (value)
                    {
                        case strSerialMode_rs232:
                            //special case: port 0 + NOT duplex
                            m_SerialPort = 0;
                            m_Duplex = 0;
                            m_SerialMode = value;
                            break;
                        case strSerialMode_rs422:
                        case strSerialMode_rs485_4:
                            //for these 2 modes
                            //port = 1 and duplex = 0
                            m_SerialPort = 1;
                            m_Duplex = 0;
                            m_SerialMode = value;
                            break;
                        case strSerialMode_rs485_2:
                            //port = 1 and duplex = 1
                            m_SerialPort = 1;
                            m_Duplex = 1;
                            m_SerialMode = value;
                            break;
                    }

                    if (m_SerialPort != currentSerialPort || m_Duplex != currentDuplex)
                    {
                        m_RestartRequired = true;
                    }
                }
      }
      #endregion

      private uint m_BaudRate = 12;
      private string m_SerialMode = strSerialMode_rs232;

      /// <summary>
      /// Comon constructor
      /// </summary>
      /// <param name="driverCallbacks"></param>
      /// <param name="unitCaps"></param>
      /// <param name="entityCaps"></param>
      /// <param name="connectParams"></param>
      public DrasaNoVirtualSerialClient(IUnitDriverCallbacks driverCallbacks, EntityCaps unitCaps, EntityCaps entityCaps, ConnectParams connectParams)
         : base(driverCallbacks, unitCaps, entityCaps, connectParams)
      {
         m_ATCPClient.OnConnection += SendNegotiationMsg;
      }

      public DrasaNoVirtualSerialClient(IUnitDriverCallbacks driverCallbacks, EntityCaps unitCaps, EntityCaps entityCaps, ConnectParams connectParams, string serialMode)
         : base(driverCallbacks, unitCaps, entityCaps, connectParams)
      {
                switch (serialMode)
                {
                    case strSerialMode_rs232:
                        //special case: port 0 + NOT duplex
                        m_SerialPort = 0;
                        m_Duplex = 0;
                        m_SerialMode = serialMode;
                        break;
                    case strSerialMode_rs422:
                    case strSerialMode_rs485_4:
                        //for these 2 modes
                        //port = 1 and duplex = 0
                        m_SerialPort = 1;
                        m_Duplex = 0;
                        m_SerialMode = serialMode;
                        break;
                    case strSerialMode_rs485_2:
                        //port = 1 and duplex = 1
                        m_SerialPort = 1;
                        m_Duplex = 1;
                        m_SerialMode = serialMode;
                        break;
                }
         m_ATCPClient.OnConnection += SendNegotiationMsg;
      }

      protected override void Dispose(bool disposing)
      {
         if (!m_isDisposed)
         {
            if (disposing)
            {
               if (null != m_ATCPClient)
               {
                  m_ATCPClient.OnConnection -= SendNegotiationMsg;
               }
            }
            base.Dispose(disposing);
         }
      }

      private void SendNegotiationMsg()
      {
         if (m_isDisposed) return;

         try
         {
            m_numberOfBytesReceivedForNegociationPhaseResponse = 0;
            byte[] negotiationMsg = BuildNegotiationMsg();
            m_ATCPClient.Send(negotiationMsg);
         }
         catch (Exception ex)
         {
            ProcessErrorReceived(@"SendNegotiationMsg", ex);
         }
      }

      private byte[] BuildNegotiationMsg()
      {
         uint negotiationVal = 0;
         negotiationVal = negotiationVal | m_BaudRate
                          | (m_SerialPort << nPortBitOffset)
                          | (m_DataBits << nDataBitOffset)
                          | (m_StopBits << nStopBitOffset)
                          | (m_Parity << nParityBitOffset)
                          | (m_Duplex << nDuplexOffset);

         return BitConverter.GetBytes(negotiationVal);
      }

      /// <summary>
      /// Process data received from DrasaNo
      /// </summary>
      /// <param name="receivedData"></param>
      protected override void ProcessReceivedData(byte[] receivedData)
      {
         if (m_isDisposed) return;

         try
         {
            if (m_numberOfBytesReceivedForNegociationPhaseResponse < m_negotiationPhaseResponseSize)
            {
               int i;
               for (i = 0;
                    i < receivedData.Count() && m_numberOfBytesReceivedForNegociationPhaseResponse < 4;
                    i++)
               {
                  m_negotiationPhaseResponse[m_numberOfBytesReceivedForNegociationPhaseResponse] = receivedData[i];
                  m_numberOfBytesReceivedForNegociationPhaseResponse++;
               }
               if (m_numberOfBytesReceivedForNegociationPhaseResponse >= m_negotiationPhaseResponseSize)
               {
                  var response = BitConverter.ToInt32(m_negotiationPhaseResponse, 0);
                  if (0 == response)
                  {
                     if (receivedData.Count() > i)
                     {
                        int remainingBytesCount = receivedData.Count() - i;
                        byte[] remainingData = new byte[remainingBytesCount];
                        Array.Copy(receivedData, i, remainingData, 0, remainingBytesCount);

                        CreateAndSendEvent(remainingData);
                     }
                  }
                  else
                  {
                     ProcessErrorReceived(@"ProcessReceivedData",
                                          new Exception(
                                             @"Virtual Serial Port Negotiation Phase failed. Returned :" +
                                             response));
                     Restart();
                  }

               }

            }
            else
            {
               base.ProcessReceivedData(receivedData);
            }
         }
         catch (Exception ex)
         {
            ProcessErrorReceived(@"ProcessReceivedData", ex);
         }
      }
   }



   /// <remarks/>
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
   [System.SerializableAttribute()]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
   [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
   public class Channel 
   {
    
      private VideoStandard videoStandardField;
    
      private ConnectionType connectionTypeField;
    
      private InputConnector inputConnectorField;
    
      private VideoOut videoOutField;
    
      private Loopback loopbackField;
    
      private Brightness brightnessField;
    
      private Contrast contrastField;
    
      private Color colorField;
    
      private Hue hueField;
    
      private DeInterlace deInterlaceField;
    
      private Denoise denoiseField;
    
      private uint valueField;
    
      private string idField;

      public Channel()
      {
         this.valueField = ((uint)(0));
         this.idField = "Channel";
      }
    
      /// <remarks/>
      public VideoStandard VideoStandard {
         get {
            return this.videoStandardField;
         }
         set {
            this.videoStandardField = value;
         }
      }
    
      /// <remarks/>
      public ConnectionType ConnectionType
      {
         get {
            return this.connectionTypeField;
         }
         set {
            this.connectionTypeField = value;
         }
      }
    
      /// <remarks/>
      public InputConnector InputConnector
      {
         get {
            return this.inputConnectorField;
         }
         set {
            this.inputConnectorField = value;
         }
      }
    
      /// <remarks/>
      public VideoOut VideoOut
      {
         get {
            return this.videoOutField;
         }
         set {
            this.videoOutField = value;
         }
      }
    
      /// <remarks/>
      public Loopback Loopback
      {
         get {
            return this.loopbackField;
         }
         set {
            this.loopbackField = value;
         }
      }
    
      /// <remarks/>
      public Brightness Brightness
      {
         get {
            return this.brightnessField;
         }
         set {
            this.brightnessField = value;
         }
      }
    
      /// <remarks/>
      public Contrast Contrast
      {
         get {
            return this.contrastField;
         }
         set {
            this.contrastField = value;
         }
      }
    
      /// <remarks/>
      public Color Color
      {
         get {
            return this.colorField;
         }
         set {
            this.colorField = value;
         }
      }
    
      /// <remarks/>
      public Hue Hue
      {
         get {
            return this.hueField;
         }
         set {
            this.hueField = value;
         }
      }
    
      /// <remarks/>
      public DeInterlace DeInterlace
      {
         get {
            return this.deInterlaceField;
         }
         set {
            this.deInterlaceField = value;
         }
      }
    
      /// <remarks/>
      public Denoise Denoise
      {
         get {
            return this.denoiseField;
         }
         set {
            this.denoiseField = value;
         }
      }


      [System.Xml.Serialization.XmlAttributeAttribute()]
      public uint value
      {
         get
         {
            return this.valueField;
         }
         set
         {
            this.valueField = value;
         }
      }


      [System.Xml.Serialization.XmlIgnore()]
      public uint OneBasedValue
      {
         get
         {
            return this.valueField + 1;
         }
         set
         {
            this.valueField = value - 1;
         }
      }

      /// <remarks/>
      [System.Xml.Serialization.XmlAttributeAttribute()]
      public string id
      {
         get {
            return this.idField;
         }
         set {
            this.idField = value;
         }
      }
   }
}
