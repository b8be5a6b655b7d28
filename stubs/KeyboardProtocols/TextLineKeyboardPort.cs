// Stand-in for the line a CCTV keyboard is on (its serial port): the text line keyboard's TCP port on 127.0.0.1. Opened
// by the text line protocol's Connect, it listens there and hands what each client sends to the keyboard it was opened
// for (054's bridge), which passes it to the keyboard built for the protocol (TextLineKeyboard) to read as keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lantedor.Synergis.Common.Interfaces.Joystick;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>The TCP port of 127.0.0.1 the text line keyboard's keys are sent to.</summary>
    public sealed class TextLineKeyboardPort
    {
        private readonly object m_lock = new object();
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private readonly TcpListener m_listener;

        public TextLineKeyboardPort(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>Listens on the port and hands the data each client sends to the keyboard; false when the port cannot be listened on.</summary>
        public bool Open(ICctvKeyboard keyboard)
        {
            try
            {
                m_listener.Start();
            }
            catch (SocketException)
            {
                return false;
            }

            new Thread(() => Accept(keyboard)) { IsBackground = true, Name = "TextLineKeyboardPort" }.Start();
            return true;
        }

        /// <summary>Stops listening and closes the clients' connections.</summary>
        public void Close()
        {
            lock (m_lock)
            {
                m_listener.Stop();
                m_clients.ForEach(c => c.Close());
                m_clients.Clear();
            }
        }

        private void Accept(ICctvKeyboard keyboard)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }

                lock (m_lock)
                    m_clients.Add(client);
                new Thread(() => Read(client, keyboard)) { IsBackground = true, Name = "TextLineKeyboardPort client" }.Start();
            }
        }

        /// <summary>Hands each block of data the client sends to the keyboard (a copy: the keyboard takes it later).</summary>
        private void Read(TcpClient client, ICctvKeyboard keyboard)
        {
            var buffer = new byte[1024];
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var data = new byte[count];
                        Array.Copy(buffer, data, count);
                        keyboard.OnReceiveFromKeyboard(data, (uint)count);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
            }
            finally
            {
                lock (m_lock)
                    m_clients.Remove(client);
            }
        }
    }
}
