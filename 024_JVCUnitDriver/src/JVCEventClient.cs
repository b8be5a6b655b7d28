/*
 * Receives status text from the unit on TCP port 32040 through JVCAsyncTcpClient and turns it into
 * driver events. Received bytes are decoded as ASCII and joined with any partial line left from
 * the previous chunk. Complete CRLF-terminated text is scanned with regular expressions for input
 * pin and motion status, and each match becomes an OnEvent sent through the driver callbacks under
 * the unit's Guid. Start must be given the unit's caps before data arrives, because event and
 * error reporting both read m_JVCCaps.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

using UnitDriverBase;
using UnitDriverCommon;

namespace JVCUnitDriver
{
    class JVCEventClient : IDisposable
    {
        const string m_EOL = "\r\n";

        /// <summary>
        /// Holds the text after the last CRLF of the previous chunk, so a line split across two
        /// reads is parsed whole.
        /// </summary>
        string m_SavedFragment = string.Empty;

        JVCAsyncTcpClient m_ATCPClient = null;

        IUnitDriverCallbacks m_driverCallbacks = null;
        ConnectParams m_JVCConnectParams = null;
        EntityCaps m_JVCCaps = null;

        const int m_JVCPort = 32040;

        /// <summary>
        /// Counts pin 1 reports up to 2; pin events are flagged as initial state until pin 1 has
        /// been reported twice.
        /// </summary>
        int m_SentFirstPinCount = 0;

        bool m_isDisposed = false;

        public JVCEventClient(IUnitDriverCallbacks driver, ConnectParams connectParams)
        {
            m_driverCallbacks = driver;
            m_JVCConnectParams = connectParams;
            m_ATCPClient = new JVCAsyncTcpClient();
            // These handlers are removed again in Dispose before the client itself is disposed.
            m_ATCPClient.OnDataReceived += ProcessReceivedData;
            m_ATCPClient.OnError += ProcessErrorReceived;
        }

        public void Start(EntityCaps Caps)
        {
            m_JVCCaps = Caps;

            m_ATCPClient.Start(m_JVCConnectParams.IPv4Obj, m_JVCPort);
        }

        public void Stop()
        {
            m_ATCPClient.Stop();       
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The owned TCP client is released only on the explicit Dispose path; the finalizer path
        /// only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_isDisposed == false)
            {
                if (disposing == true)
                {
                    if (m_ATCPClient != null)
                    {
                        m_ATCPClient.OnDataReceived -= ProcessReceivedData;
                        m_ATCPClient.OnError -= ProcessErrorReceived;
                        m_ATCPClient.Dispose();
                    }
                }

                m_isDisposed = true;
            }           
        }

        ~JVCEventClient()
        {
            Dispose(false);
        }

        protected virtual void ProcessReceivedData(byte[] receivedData)
        {
            if (m_isDisposed == true)
                return;

            try
            {
                string newData = System.Text.Encoding.ASCII.GetString(receivedData, 0, receivedData.Length);

                // Example: saved "ab" plus new "c\r\nd\r\ne" gives "abc\r\nd\r\ne"; the last CRLF
                // is at index 6, so "abc\r\nd" is parsed, the first 8 characters are removed and
                // "e" is saved for the next call.
                string remainingResponse = m_SavedFragment + newData;

                // now split that response into lines and parse each one

                while (remainingResponse.Contains(m_EOL))
                {
                    // Taking the last CRLF passes every complete line in one call; after the
                    // removal no CRLF remains, so the loop body runs at most once per chunk.
                    int lastLineIdx = remainingResponse.LastIndexOf(m_EOL);
                    ParseLines(remainingResponse.Substring(0, lastLineIdx));
                    remainingResponse = remainingResponse.Remove(0, lastLineIdx+m_EOL.Length);
                }

                m_SavedFragment = remainingResponse;
            }
            catch (System.Exception ex)
            {
                // Exceptions are rethrown only while the client is live; after disposal they are
                // dropped.
                if (m_isDisposed == false)
                    throw ex;
            }
        }

        protected virtual void ParseLines(string lines)
        {
            try
            {

                // Group 1 is the pin number and group 2 the status word. Matches are found across
                // all the lines passed in, case-insensitively.
                const string pinPattern = @"peripheral.input_pin.pin\((\d+)\).status=(\w+)";

                foreach (Match match in Regex.Matches(lines, pinPattern, RegexOptions.IgnoreCase))
                {
                    if (match.Success == true)
                    {
                        int pinNumber = int.Parse(match.Groups[1].Value);
                        string pinStatus = match.Groups[2].Value;
                        CreateAndSendEvent(pinNumber, pinStatus, EventType.AlarmInputPinChanged);
                    }
                }

                const string motionPattern = @"video.input\((\d+)\).detection\(motion\).status=(\w+)";
                foreach (Match match in Regex.Matches(lines, motionPattern, RegexOptions.IgnoreCase))
                {
                    if (match.Success == true)
                    {
                        int motionNumber = int.Parse(match.Groups[1].Value);
                        string motionStatus = match.Groups[2].Value;
                        CreateAndSendEvent(motionNumber, motionStatus, EventType.MotionDetected);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception raised here, including one from CreateAndSendEvent or an int.Parse
                // overflow, is reported to the driver as an error for the unit instead of being
                // thrown.
                ResponseParams respParams = new ResponseParams();
                respParams.StatusDetails = "Exception occurred in JVCEventClient: " + ex.Message;
                m_driverCallbacks.SendBackError(m_JVCCaps.Guid, respParams);
            }
        }

        protected virtual void CreateAndSendEvent(int entityNumber, string status, EventType eType)
        {
            OnEvent jvcEvent = new OnEvent();
            jvcEvent.EventType = eType;
            switch (eType)
            {
                case EventType.AlarmInputPinChanged:

                    // The pin number from the text selects the input pin sub-entity, whose Guid
                    // identifies the event's source.
                    EntityCaps entityCaps = m_JVCCaps.GetSubEntityCaps(EntityType.InputPin, entityNumber);

                    jvcEvent.EntityGuid = entityCaps.Guid;

                    string statusVal = string.Empty;
                    // "make" is reported as "close" and "break" as "open"; any other status is
                    // sent as an empty string.
                    if (status == "make")
                    {
                        statusVal = "close";
                    }
                    else if (status == "break")
                    {
                        statusVal = "open";
                    }
                    
                    jvcEvent.Params.Add(new ParamValuePair(ParameterType.RRPinStateValuePair, statusVal));

                    // Trace: pin 2 first gives count 0, so it is initial; pin 1 raises the count
                    // to 1, still initial; a second pin 1 report raises it to 2, and from then on
                    // no pin event is initial.
                    if (entityNumber == 1 && m_SentFirstPinCount < 2)
                    {
                        m_SentFirstPinCount++;
                    }
                    if (m_SentFirstPinCount < 2)
                    {
                        jvcEvent.InitialState = true;
                    }
                    break;

                case EventType.MotionDetected:

                    EntityCaps motionEntityCaps = m_JVCCaps.GetSubEntityCaps(EntityType.VideoInput, entityNumber);

                    jvcEvent.EntityGuid = motionEntityCaps.Guid;

                    // The motion status is passed through as received, and the sensor number is
                    // always "1".
                    jvcEvent.Params.Add(new ParamValuePair(ParameterType.RRConnectStatusVideoMotionSensor, status));

                    jvcEvent.Params.Add(new ParamValuePair(ParameterType.RRConnectStatusVideoMotionSensorNumber, "1"));
                    break;
            }
            // The event goes out under the unit's Guid, while EntityGuid names the pin or video
            // input.
            this.m_driverCallbacks.SendBackEvent(this.m_JVCCaps.Guid, jvcEvent);
        }

        void ProcessErrorReceived(String functionName, Exception ex)
        {
            if (m_isDisposed == true)
                return;

			try
			{
                ResponseParams respParams = new ResponseParams();
                // Errors raised by the TCP client are sent on as driver errors, tagged with the
                // name of the function that failed.
                respParams.StatusDetails = "Exception occurred in AsyncTCPEventClient in function " + functionName + ": " + ex.Message;
                m_driverCallbacks.SendBackError(m_JVCCaps.Guid, respParams);
				
			}
			catch (System.Exception e)
			{
				if (m_isDisposed == false)
					throw e;
			}
        }
    }
}
