using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Microsoft.Ccr.Core;

namespace UnitDriverBase
{
    /// <summary>
    /// Represents the TCP Client class to be used with CCR computation
    /// </summary>
    public class CcrTcpClient : System.IDisposable
    {
        /// <summary>  
        /// Buffer size.  
        /// </summary>  
        protected const int BufferDefaultSize = 0x100;

        /// <summary>
        /// Defines APIs to use in the beginning asynchronous communication with iterators as Async event arguments  
        /// </summary>
        /// <param name="args"></param>
        private delegate void AsyncCallCompleted(SocketAsyncEventArgs args);

        /// <summary>
        /// Delegate allowing the code to know when the reception was successful
        /// </summary>
        /// <param name="received"></param>
        public delegate void ReceptionDelegate(byte[] received);

        #region private member fields
        /// <summary>  
        /// TCP Client.  
        /// </summary>  
        protected Socket m_client;
        protected IPAddress m_ipAddress; // ip address to connect
        protected IPEndPoint m_remoteEP; // endpoint
        protected int m_port;
        protected DispatcherQueue m_queue;
        private bool m_disposed;
        #endregion

        #region public member fields
        /// <summary>
        /// Indicates how many bytes are available for recieving
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        // To be used in your code from whoever writes their driver
        public int NbByteAvailableToRead
        {
            get
            {
                var returnValue = 0;
                if (m_client != null)
                    returnValue = m_client.Available;
                return returnValue;
            }
        }
        #endregion

        #region constructor/destructor

        public CcrTcpClient(DispatcherQueue queue)
        {
            m_queue = queue;
        }

        /// <summary>
        /// Cleans up the TcpClient at destruction
        /// </summary>  
        ~CcrTcpClient()
        {
            Dispose(false);
        }
        #endregion

        #region public overridden functions
        /// <summary>  
        /// Releases resources.  
        /// </summary>  
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion

        #region protected/private functions

        /// <summary>  
        /// Releases resources  
        /// </summary>  
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Dispose of all the resources  
                    if (m_client != null)
                        m_client.Dispose();
                }
                // On the finalizer path the socket is left alone; only the flag is set.
                m_disposed = true;
            }
        }

        /// <summary>  
        /// Connect to the remote host by using TCP protocol  
        /// </summary>
        /// <param name="ipAddress">Ip address of the module to connect</param> 
        /// <param name="port">the port at which <see cref="ipAddress"/> is connected</param> 
        /// <param name="startupCustomHandler">The to be executed at the end of the Connect call</param> 
        public IEnumerator<ITask> Start(IPAddress ipAddress, int port, EventHandler<SocketAsyncEventArgs> startupCustomHandler)
        {
            // Stored so the overload below can create the socket; with a null address nothing is
            // created and the handler is not called.
            m_ipAddress = ipAddress;
            m_port = port;
            yield return new SafeIterativeTask(() => Start(startupCustomHandler));
        }

        /// <summary>  
        /// Connect to the remote host by using TCP protocol  
        /// </summary>
        /// <param name="startupCustomHandler">The to be executed at the end of the Connect call</param> 
        /// <example>
        /// new SafeIterativeTask(() => Start(HandleStartupSuccess))
        /// private void HandleStartupSuccess(object sender, SocketAsyncEventArgs args)
        /// {
        /// if (!args.IsSuccess())
        ///    {
        ///        throw new ApplicationException("Socket error:" + args.SocketError);
        ///    }
        /// }
        /// </example>
        // ReSharper disable once MemberCanBePrivate.Global
        public IEnumerator<ITask> Start(EventHandler<SocketAsyncEventArgs> startupCustomHandler)
        {
            if (m_ipAddress != null)
            {
                // A new socket on every Start, since Stop disposes and nulls the previous one.
                m_client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Must be set before MakeAsyncCallAndCallback, because GetAsyncArgs copies
                // m_remoteEP into the connect args.
                m_remoteEP = new IPEndPoint(m_ipAddress, m_port);
                var data = new AsyncCallData();
                m_client.Blocking = true;
                data.asyncCall += m_client.ConnectAsync;
                data.customHandler += startupCustomHandler;
                // Connect carries no buffer, so there is nothing to complete; the handler receives
                // the args whether the connect succeeded or not.
                yield return new SafeIterativeTask(() => MakeAsyncCallAndCallback(data));
                data.customHandler -= startupCustomHandler;
            }
        }

        /// <summary>  
        /// Send data to the remote host if there is one  
        /// </summary>
        /// <param name="dataToSend">Data to send</param> 
        /// <param name="sendCustomHandler">The to be executed at the end of the Send call</param> 
        /// <example>
        /// new SafeIterativeTask(() => Send(dataToSend, HandleSendSuccess))
        /// private void HandleSendSuccess(object sender, SocketAsyncEventArgs args)
        /// {
        /// if (!args.IsSuccess())
        ///    {
        ///        throw new ApplicationException("Socket error:" + args.SocketError);
        ///    }
        /// }
        /// </example>
        // ReSharper disable once MemberCanBePrivate.Global
        // To be used in your code from whoever writes their driver
        public IEnumerator<ITask> Send(byte[] dataToSend, EventHandler<SocketAsyncEventArgs> sendCustomHandler)
        {
            // Before Start or after Stop nothing is sent and the handler is not called.
            if (m_client != null)
            {
                var data = new AsyncCallData { asyncCall = m_client.SendAsync };
                data.customHandler += sendCustomHandler;
                // GetAsyncArgs uses the caller's array as the send buffer without copying, so it
                // must stay unchanged until the handler runs.
                data.nbBytes = dataToSend.Length;
                data.dataToSend = dataToSend;

                // Loops until every byte of dataToSend is sent or an operation fails.
                yield return new SafeIterativeTask(() => MakeAsyncCallAndWaitForCompletion(data));
                data.customHandler -= sendCustomHandler;
            }
        }

        /// <summary>  
        /// Receive data from the remote host if there is one  
        /// </summary>
        /// <param name="nbByteToRead">The number of bytes to read</param> 
        /// <param name="receivedCustomHandler">The to be executed at the end of the Receive call</param> 
        // ReSharper disable once MemberCanBePrivate.Global
        // To be used in your code from whoever writes their driver
        public IEnumerator<ITask> Receive(int nbByteToRead, EventHandler<SocketAsyncEventArgs> receivedCustomHandler)
        {
            if (m_client != null)
            {
                // The handler runs once, when nbByteToRead bytes have arrived or a receive fails,
                // not after each partial receive.
                var data = new AsyncCallData { asyncCall = m_client.ReceiveAsync };

                data.customHandler += receivedCustomHandler;
                data.nbBytes = nbByteToRead;
                yield return new SafeIterativeTask(() => MakeAsyncCallAndWaitForCompletion(data));
                data.customHandler -= receivedCustomHandler;
            }
        }


        /// <summary>  
        /// Disconnect from the remote host and release the socket  
        /// </summary>
        /// <param name="disconnectedCustomHandler">the code to execute when disconnection is successful, if any</param>
        // ReSharper disable once MemberCanBePrivate.Global
        // To be used in your code from whoever writes their driver
        public IEnumerator<ITask> Stop(EventHandler<SocketAsyncEventArgs> disconnectedCustomHandler)
        {
            if (m_client != null)
            {
                var data = new AsyncCallData { asyncCall = m_client.DisconnectAsync };
                data.customHandler += disconnectedCustomHandler;
                // Delegates run in the order added, so the caller's handler still sees m_client
                // set before ReleaseClient disposes and nulls it.
                data.customHandler += ReleaseClient;
                yield return new SafeIterativeTask(() => MakeAsyncCallAndCallback(data));
                data.customHandler -= disconnectedCustomHandler;
                data.customHandler -= ReleaseClient;
            }
        }

        /// <summary>  
        /// Send data to the remote host, then receive its reply  
        /// </summary>
        /// <param name="dataToSend">the data that needs to be sent</param>
        /// <param name="receptionSize">the data expected in reply to be discarded or checked</param>
        /// <param name="receptionCallback">the code to run when the receiving is successful</param>
        // ReSharper disable once MemberCanBePrivate.Global
        // To be used in your code from whoever writes their driver
        public IEnumerator<ITask> SendAndReceive(byte[] dataToSend, int receptionSize, ReceptionDelegate receptionCallback)
        {
            SocketAsyncEventArgs argsReceived = null;
            yield return new SafeIterativeTask(() => Send(dataToSend, delegate (object sender, SocketAsyncEventArgs args)
            {
                argsReceived = args;
            }));
            // The reply is read only after the whole request has been sent successfully.
            if (argsReceived.IsSuccess())
            {
                // The callback runs only on success and gets the full receptionSize array, however
                // many receives it took to fill.
                yield return new SafeIterativeTask(() => Receive(receptionSize, delegate (object sender, SocketAsyncEventArgs args)
                {
                    if (args.IsSuccess())
                        receptionCallback(args.Buffer);
                }));
            }

        }

        /// <summary>
        /// Makes an asynchronous call and allows the delegate code to return a file of value
        /// </summary>
        /// <param name="asyncCallData">the data used to make the async call</param>
        /// <param name="result">The code to be executed at the end of the async call</param>
        private IEnumerator<ITask> MakeAsyncCall(AsyncCallData asyncCallData, AsyncCallCompleted result)
        {
            // Null when no address has been set; then result is not called and the caller's args
            // stay null.
            var asyncArgs = GetAsyncArgs(asyncCallData);
            if (asyncArgs != null)
            {
                yield return new SafeIterativeTask(() => MakeAsyncCall(asyncArgs, asyncCallData.asyncCall));
                result(asyncArgs);
            }
        }

        /// <summary>
        /// Makes an async call and runs the custom code of the return with the return file sent as event argument
        /// </summary>
        /// <param name="asyncCallData">the data used to make the async call</param>
        private IEnumerator<ITask> MakeAsyncCallAndCallback(AsyncCallData asyncCallData)
        {
            SocketAsyncEventArgs asyncArgs = null;
            yield return new SafeIterativeTask(() => MakeAsyncCall(asyncCallData, delegate (SocketAsyncEventArgs args)
            {
                asyncArgs = args;
            }));
            asyncCallData.customHandler(this, asyncArgs);
        }

        /// <summary>
        /// Makes asynchronous call wrap in an iterative task
        /// </summary>
        /// <param name="asyncArgs">arguments for the async call</param>
        /// <param name="call">delegate to call Send and Receive</param>
        private IEnumerator<ITask> MakeAsyncCall(SocketAsyncEventArgs asyncArgs, AsyncCallData.SocketAsyncCall call)
        {
            // The iterator waits only when the call returns true; false means it completed
            // synchronously, Completed is not raised and the args already hold the result.
            var completionPort = new Port<EmptyValue>();
            EventHandler<SocketAsyncEventArgs> SendReceiveCompleted =
                (sender, args) => completionPort.Post(EmptyValue.SharedInstance);

            // Attached per call and removed afterwards because the same args are reused by the
            // completion loop, and stale handlers would post to finished ports.
            asyncArgs.Completed += SendReceiveCompleted;
            if (call(asyncArgs))
            {
                yield return
                    Arbiter.Receive(false, completionPort, delegate { });
            }

            asyncArgs.Completed -= SendReceiveCompleted;
        }

        /// <summary>
        /// Makes an async call and runs the custom code of the return with the return file sent as event argument
        /// This version makes sure all the data needed is received
        /// </summary>
        /// <param name="asyncCallData">the data used to make the async call</param>
        private IEnumerator<ITask> MakeAsyncCallAndWaitForCompletion(AsyncCallData asyncCallData)
        {
            SocketAsyncEventArgs asyncArgs = null;
            yield return new SafeIterativeTask(() => MakeAsyncCall(asyncCallData, delegate (SocketAsyncEventArgs args)
            {
                asyncArgs = args;
            }));
            if (asyncArgs.IsSuccess())
            {
                // UserToken holds the running byte total. With a 10-byte buffer where the first
                // operation moves 4: token 4, SetBuffer(buffer, 4, 6), the next moves 6, token 10,
                // and the loop ends.
                asyncArgs.UserToken = asyncArgs.BytesTransferred;
                // The target is the whole Buffer.Length, not the current Count, so partial
                // transfers continue from where the previous one stopped; a transfer of 0 bytes
                // (the peer closed the connection) ends the loop.
                while ((int)asyncArgs.UserToken < asyncArgs.Buffer.Length && asyncArgs.IsSuccess() && asyncArgs.BytesTransferred > 0)
                {
                    var totalTransfer = (int)asyncArgs.UserToken;
                    asyncArgs.SetBuffer(asyncArgs.Buffer, totalTransfer, asyncArgs.Buffer.Length - totalTransfer);
                    yield return new SafeIterativeTask(() => MakeAsyncCall(asyncArgs, asyncCallData.asyncCall));
                    asyncArgs.UserToken = asyncArgs.BytesTransferred + totalTransfer;
                }
            }
            // Called exactly once, after success or the first failure; on failure UserToken holds
            // the bytes moved so far. Buffer is always the whole array, even though the offset has
            // moved.
            asyncCallData.customHandler(this, asyncArgs);
        }

        /// <summary>
        /// Creates the async args that will be used for the SendAsync/ReceiveAsync/ConnectAsync/DisconnectAsync calls
        /// </summary>
        /// <param name="data">The data for async call</param>
        private SocketAsyncEventArgs GetAsyncArgs(AsyncCallData data)
        {
            SocketAsyncEventArgs returnValue = null;
            if (m_ipAddress != null)
            {
                returnValue = new SocketAsyncEventArgs();
                returnValue.RemoteEndPoint = m_remoteEP;
                // Starting total for the completion loop.
                returnValue.UserToken = 0;
                byte[] buffer = null;
                var bufferSize = 0;
                // A receive gets a fresh array of nbBytes; a send uses the caller's array with
                // count nbBytes; connect and disconnect get no buffer and a zero count.
                if (data.nbBytes > 0)
                {
                    bufferSize = data.nbBytes;
                    buffer = new byte[bufferSize];
                }
                if (data.dataToSend != null)
                    buffer = data.dataToSend;
                returnValue.SetBuffer(buffer, 0, bufferSize);
            }
            return returnValue;
        }

        /// <summary>
        /// When disconnection is done successfully (whether it's a voluntary disconnection or the host shut down) this function is run so that the .Net API does not act up
        /// by sending APIs when the client has been disconnected
        /// </summary>
        /// <example>private void ReleaseClient(object sender,SocketAsyncEventArgs args)</example>
        /// <param name="sender"></param>
        /// <param name="args">Information about a connect socket operation. This class cannot be inherited</param>
        private void ReleaseClient(object sender, SocketAsyncEventArgs args)
        {
            // After Dispose the socket is left as it is.
            if (m_disposed)
                return;

            // Signals the end of disconnection.  
            try
            {
                // When there is no socket error or when the socket is already closed
                // This is a Dispose instead of a Shutdown to properly be able to re-open a socket.
                m_client.Dispose();
                // Nulled so Send, Receive and Stop do nothing until Start creates a new socket.
                m_client = null;
            }
            catch (System.Exception e)
            {
                // Failures while disposing the socket are rethrown only if the client has not been
                // disposed.
                if (!m_disposed)
                    throw e;
            }
        }
        #endregion
    }
}
