/*
 * Subclasses the base asynchronous TCP client so that each timer tick sends a CRLF line on a
 * connected socket, or starts a new connection attempt when the socket is not connected. Start
 * loads the CRLF bytes into the shared send arguments before base.Start runs, and every later tick
 * reuses them.
 */
using System;
using System.Net;

using UnitDriverBase;

namespace JVCUnitDriver
{
    public class JVCAsyncTcpClient : AsyncTcpClient
    {
        private byte[] timerDataBuffer;

        public override bool Start(IPAddress ipAddress, int m_port)
        {
            try
            {
                System.Text.ASCIIEncoding asciiEncode = new System.Text.ASCIIEncoding();
                timerDataBuffer = asciiEncode.GetBytes("\r\n");

                // The length 2 covers the two bytes of "\r\n"; the buffer is set once here and
                // reused on every send.
                m_argsSent.SetBuffer(timerDataBuffer, 0, 2);
            }
            catch (Exception ex)
            {
                InvokeOnError("Start", ex);
            }

            return base.Start(ipAddress, m_port);
        }

        protected override void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            if (m_isDisposed == true)
                return;

            try
            {
                if (m_client.Connected == true)
                {
                    // SendAsync returns false when it finished synchronously, and then no
                    // completion event is raised, so the callback is invoked directly.
                    if (m_client.SendAsync(m_argsSent) == false)
                        SentCallback(m_client, m_argsSent);
                }
                else if (m_client.ConnectAsync(m_argsConnected) == false)
                {
                    // Same rule as for sending: a synchronous connect completion must be handed to
                    // the callback here.
                    ConnectCallback(m_client, m_argsConnected);
                }
            }
            catch (Exception ex)
            {
                InvokeOnError("OnTimedEvent", ex);
            }  
        }
    }
}
