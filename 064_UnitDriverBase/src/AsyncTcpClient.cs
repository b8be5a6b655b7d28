using System;
using System.Net;
using System.Net.Sockets;
using System.Timers;

namespace UnitDriverBase
{
    /// <summary>  
    /// Represents the client of a TCP full-duplex/simplex communication channel.  
    /// </summary>  
    public class AsyncTcpClient : IDisposable
    {
        public delegate void OnConnectionDelegate();

        public delegate void OnDataReceivedDelegate(byte[] receivedData);

        public delegate void OnErrorDelegate(string functionName, Exception ex);

        public event OnConnectionDelegate OnConnection;

        public void InvokeOnConnection()
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot leave a null delegate to invoke.
            OnConnectionDelegate handler = OnConnection;
            if (handler != null)
            {
                handler();
            }
        }

        public event OnDataReceivedDelegate OnDataReceived;

        public void InvokeOnDataReceived(byte[] receivedData)
        {
            OnDataReceivedDelegate handler = OnDataReceived;
            if (handler != null)
            {
                handler(receivedData);
            }
        }

        public event OnErrorDelegate OnError;

        public void InvokeOnError(string functionName, Exception ex)
        {
            // Exceptions thrown by error handlers are swallowed so that reporting an error can
            // never throw back into Start, Cleanup or a socket callback running under m_lock.
            try
            {
                OnErrorDelegate handler = OnError;
                if (handler != null)
                {
                    handler(functionName, ex);
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// A single receive delivers at most 256 bytes, so a longer message reaches OnDataReceived
        /// in several calls.
        /// </summary>
        protected const int m_BufferSize = 256;

        /// <summary>  
        /// Buffer for incoming data.  
        /// </summary>  
        protected byte[] m_buffer;

        /// <summary>  
        /// TCP Client.  
        /// </summary>  
        protected Socket m_client;

        /// <summary>  
        /// Information about a connect socket operation. This class cannot be inherited.  
        /// </summary>  
        protected SocketAsyncEventArgs m_argsConnected;

        /// <summary>  
        /// Information about send socket operation. This class cannot be inherited.  
        /// </summary>  
        protected SocketAsyncEventArgs m_argsSent;

        /// <summary>  
        /// Information about receive socket operation. This class cannot be inherited.  
        /// </summary>  
        protected SocketAsyncEventArgs m_argsReceived;

        /// <summary>  
        /// Checks the connection status once on timeout  
        /// </summary>  
        protected System.Timers.Timer m_Timer;

        /// <summary>  
        /// Prevent/allows bareer post Recieve  
        /// </summary>  
        private bool m_ReadyToReceive;

        /// <summary>
        /// Socket callbacks, the timer, socket recreation and Dispose all serialize on this lock.
        /// </summary>
        public object m_lock = new object();

        /// <summary>  
        /// Indicates if the object has been disposed.  
        /// </summary>  
        protected bool m_isDisposed;

        /// <summary>  
        /// Default constructor.  
        /// </summary>  
        public AsyncTcpClient()
        {
            // Allocated once and reused by every receive; ReceiveCallback copies out of it before
            // raising OnDataReceived.
            m_buffer = new byte[m_BufferSize];

            // Instantiates the arguments for connection completed event.  
            m_argsConnected = new SocketAsyncEventArgs();
            // The three args objects live as long as the client and are reused across reconnects;
            // each one can carry only one pending operation at a time, so a Send issued before the
            // previous send completes fails.
            m_argsConnected.Completed += ConnectCallback;

            // Instantiates the arguments for send completed event.  
            m_argsSent = new SocketAsyncEventArgs();
            m_argsSent.Completed += SentCallback;

            // Instantiates the arguments for receive completed event.  
            m_argsReceived = new SocketAsyncEventArgs();
            m_argsReceived.Completed += ReceiveCallback;

            // to check the connection status
            m_Timer = new System.Timers.Timer(5000);
            // Every 5000 ms while enabled, OnTimedEvent retries the connect if the socket is not
            // connected; only Start enables the timer.
            m_Timer.Elapsed += OnTimedEvent;
        }

        /// <summary>  
        /// Destructor  
        /// </summary>  
        ~AsyncTcpClient()
        {
            Dispose(false);
        }

        /// <summary>  
        /// Releases resources.  
        /// </summary>  
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>  
        /// Releases resources  
        /// </summary>  
        protected void Dispose(bool disposing)
        {
            // On the finalizer path nothing is released, since the managed objects may already be
            // finalized; only the flag is set.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    // Taken so Dispose cannot run in the middle of a callback; callbacks check
                    // m_isDisposed under the same lock and return.
                    lock (m_lock)
                    {
                        // Dispose of all the resources  
                        if (m_argsConnected != null)
                        {
                            // Unhooked before disposal so a completion arriving late does not call
                            // back into this object.
                            m_argsConnected.Completed -= ConnectCallback;
                            m_argsConnected.Dispose();
                        }

                        if (m_argsReceived != null)
                        {
                            m_argsReceived.Completed -= ReceiveCallback;
                            m_argsReceived.Dispose();
                        }

                        if (m_argsSent != null)
                        {
                            m_argsSent.Completed -= SentCallback;
                            m_argsSent.Dispose();
                        }

                        if (m_client != null)
                        {
                            m_client.Dispose();
                        }

                        if (m_Timer != null)
                        {
                            m_Timer.Elapsed -= OnTimedEvent;
                            m_Timer.Dispose();
                        }
                        m_isDisposed = true;
                    }
                }

                m_isDisposed = true;
            }
        }

        /// <summary>  
        /// Sends binary data.  
        /// </summary>  
        /// <param name="data">Data to send.</param>  
        public bool Send(byte[] data)
        {
            // Sets the event arguments buffer.  
            m_argsSent.SetBuffer(data, 0, data.Length);

            // Async call.  
            bool pending = m_client.SendAsync(m_argsSent);
            if (!pending)
                SentCallback(m_client, m_argsSent);
            return pending;
        }

        /// <summary>  
        /// Using CCR.  
        /// </summary>  
        public System.Collections.Generic.IEnumerator<Microsoft.Ccr.Core.ITask> SendUsingCcr(byte[] data)
        {
            // SentCallback still runs as well; this extra handler only wakes the CCR iterator.
            var completionPort = new Microsoft.Ccr.Core.Port<Microsoft.Ccr.Core.EmptyValue>();
            EventHandler<SocketAsyncEventArgs> sendCompletedHandler =
                (sender, args) => completionPort.Post(Microsoft.Ccr.Core.EmptyValue.SharedInstance);

            m_argsSent.Completed += sendCompletedHandler;
            // SendAsync returning false means the send completed synchronously and Completed is
            // not raised, so waiting on the port would never end.
            if (Send(data))
            {
                yield return
                    Microsoft.Ccr.Core.Arbiter.Receive(false, completionPort, delegate { });
            }

            // Removed so later sends on the shared m_argsSent do not post to this finished port.
            m_argsSent.Completed -= sendCompletedHandler;
        }

        /// <summary>  
        /// Connects to a remote host using TCP protocol.  
        /// </summary>  
        public virtual bool Start(IPAddress ipAddress, int m_port)
        {
            // False is returned on an exception or when the connect completed synchronously, in
            // which case ConnectCallback is not raised for this attempt and is called directly.
            bool returnValue = false;
            try
            {
                // Create remote endpoint from IP address and port.  
                IPEndPoint remoteEP = new IPEndPoint(ipAddress, m_port);

                // Recreate Socket in case we are trying to reconnect.  
                CloseAndRecreateSocket();

                // Sets the remote address for all event args.  
                m_argsConnected.RemoteEndPoint = remoteEP;
                // The args are pointed at the endpoint only after the socket has been recreated,
                // and the timer is enabled before connecting so a failed attempt is retried.
                m_argsReceived.RemoteEndPoint = remoteEP;
                m_argsReceived.SetBuffer(m_buffer, 0, m_buffer.Length);
                m_argsSent.RemoteEndPoint = remoteEP;

                // to check timer status at repeated interval
                m_Timer.Enabled = true;

                // Async call.  
                returnValue = m_client.ConnectAsync(m_argsConnected);
                if (!returnValue)
                    ConnectCallback(m_client, m_argsConnected);
            }
            catch (Exception ex)
            {
                // Failures are reported through OnError rather than thrown; the caller only sees
                // false.
                InvokeOnError("Start", ex);
            }
            return returnValue;
        }

        /// <summary>  
        /// Disconnects from the remote host.  
        /// </summary>  
        public virtual void Stop()
        {
            // The timer is disabled first so it does not try to reconnect the socket that Cleanup
            // is about to close.
            if (m_Timer != null)
            {
                // stop checking the connection status
                m_Timer.Enabled = false;
            }
            // Close the connection.
            Cleanup();
            // Cleared so ReceiveCallback stops reposting, and the next successful send starts
            // reception again.
            m_ReadyToReceive = false;
        }

        public virtual void Restart()
        {
            // Only replaces the socket; the next connect comes from the timer, if Start has left
            // it enabled.
            CloseAndRecreateSocket();
        }

        /// <summary>  
        /// Cleanup client connection and releases resources.  
        /// </summary>  
        protected void Cleanup()
        {
            // Shutdown is only called on a connected socket because it throws otherwise; Close is
            // called either way.
            try
            {
                if (m_client != null)
                {
                    // close connection
                    if (m_client.Connected)
                    {
                        m_client.Shutdown(SocketShutdown.Both);
                    }
                    m_client.Close();
                }
            }
            catch (Exception ex)
            {
                InvokeOnError("Cleanup", ex);
            }
        }

        /// <summary>  
        /// Closes the current Socket and creates a new one.  
        /// This is necessary since Socket.Connect does not work  
        /// on a closed Socket.  
        /// Useful for Suspend Timer resume resync.  
        /// </summary>  
        protected void CloseAndRecreateSocket()
        {
            // Does nothing once disposed, so a late callback cannot create a socket after Dispose.
            lock (m_lock)
            {
                if (m_isDisposed)
                    return;

                if (m_client != null)
                {
                    // Cleared so the first successful send on the new socket posts a receive
                    // again.
                    m_ReadyToReceive = false;
                    Cleanup();
                }

                // Create socket for tcp/ip communication.  
                m_client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
        }

        /// <summary>  
        /// Start receiving  
        /// </summary>  
        protected void BeginReceive()
        {
            m_ReadyToReceive = true;
            if (!m_client.ReceiveAsync(m_argsReceived))
                ReceiveCallback(m_client, m_argsReceived);
        }

        /// <summary>  
        /// Callback called when Connect operation completed.  
        /// </summary>  
        protected virtual void ConnectCallback(object sender, SocketAsyncEventArgs eventArgs)
        {
            lock (m_lock)
            {
                if (m_isDisposed)
                    return;

                try
                {
                    // Signals the end of connection.
                    if (eventArgs.SocketError == SocketError.Success)
                    {
                        // When OnConnection has subscribers, reception is not started here; it
                        // starts after the first successful send, in SentCallback.
                        if (OnConnection != null)
                            // Inform the Application that we are connected.  
                            InvokeOnConnection();
                        else
                            // Post a receive call
                            BeginReceive();
                    }
                    else
                    {
                        // A failed connect replaces the socket; the timer issues the next attempt
                        // within 5 seconds.
                        CloseAndRecreateSocket();
                    }
                }
                catch (Exception ex)
                {
                    InvokeOnError("ConnectCallback", ex);
                }
            }
        }

        /// <summary>  
        /// Callback called when Send operation completed.  
        /// </summary>  
        protected virtual void SentCallback(object sender, SocketAsyncEventArgs eventArgs)
        {
            lock (m_lock)
            {
                if (m_isDisposed)
                    return;

                // Signals the end of send.  
                try
                {
                    // Any send failure drops the socket and leaves reconnecting to the timer.
                    if (eventArgs.SocketError != SocketError.Success)
                    {
                        CloseAndRecreateSocket();
                    }
                    else if (!m_ReadyToReceive)
                    {
                        // The first successful send starts the receive loop when it is not already
                        // running.
                        BeginReceive();
                    }
                }
                catch (Exception ex)
                {
                    InvokeOnError("SentCallback", ex);
                }
            }
        }

        /// <summary>  
        /// Callback called when Receive operation completed.  
        /// </summary>  
        protected virtual void ReceiveCallback(object sender, SocketAsyncEventArgs eventArgs)
        {
            lock (m_lock)
            {
                if (m_isDisposed)
                    return;

                // Signals the end of receive.  
                try
                {
                    // Success with zero bytes means the peer closed the connection, so it is
                    // handled like an error and the socket is replaced.
                    if (eventArgs.SocketError == SocketError.Success && eventArgs.BytesTransferred > 0)
                    {
                        // Data received. So read it
                        byte[] temp = new byte[eventArgs.BytesTransferred];
                        // Copied because m_buffer is handed straight back to the next
                        // ReceiveAsync, which would overwrite it.
                        Array.Copy(eventArgs.Buffer, eventArgs.Offset, temp, 0, eventArgs.BytesTransferred);
                        // Allow the Application to handle the received data.  
                        InvokeOnDataReceived(temp);
                        // Post a receive again to attack the next message from server. if conneceted.  
                        if (m_ReadyToReceive && !m_client.ReceiveAsync(m_argsReceived))
                            System.Threading.ThreadPool.QueueUserWorkItem(state => ReceiveCallback(m_client, m_argsReceived));
                    }
                    else
                    {
                        CloseAndRecreateSocket();
                    }
                }
                catch (Exception ex)
                {
                    InvokeOnError("ReceiveCallback", ex);
                }
            }
        }

        /// <summary>  
        /// Set up connection if not okay.  
        /// </summary>  
        protected virtual void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            lock (m_lock)
            {
                if (m_isDisposed)
                    return;

                try
                {
                    // Reuses m_argsConnected, whose remote endpoint was set by Start; the timer
                    // only runs after Start.
                    if (!m_client.Connected && !m_client.ConnectAsync(m_argsConnected))
                    {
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
}
