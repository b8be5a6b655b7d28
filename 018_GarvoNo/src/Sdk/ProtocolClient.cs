/*
 * Runs a request/response session over one TCP connection, driven by CCR iterators.
 * SendReceiveCommand holds a CCR lock around a send followed by a receive, so the keep-alive ping
 * and ordinary commands never interleave their replies. After a successful Connect, a one-shot
 * timer starts a ping after each PingTimeout; a valid reply rearms the timer and a failure
 * disconnects. Reads race a timer built from the connect timeout. Errors set a communication
 * failure on the caller's ResponseMsg instead of throwing.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverBase.CCR;
using UnitDriverCommon;

namespace GarvoNo.Sdk
{
	public class ProtocolClient : DebugTraceBase
	{
		#region Private Fields
		/// <summary>
		/// Delay before each ping. The timer is armed one-shot (period -1) and rearmed only after a
		/// good reply, so pings never overlap.
		/// </summary>
		private const int PingTimeout = 3000; //ms
		/// <summary>
		/// Chunk size for reads; a read that fills it exactly is taken to mean more data follows.
		/// </summary>
		private const int ReceptionBufferSize = 10 * 1024;

		private readonly Timer m_pingTimer;
		private readonly byte[] m_receptionBuffer;
		private IPEndPoint m_remoteEndPoint;
		private TcpClient m_tcpClient;
		private bool m_isRunning;
		private DispatcherQueue m_dispatcherQueue;
		/// <summary>
		/// Inactivity flag: set after each ping and cleared by any non-ping send or receive. A ping
		/// that finds it still set disconnects when m_disconnectOnInactivity is true.
		/// </summary>
		private bool m_disconnect;
		private readonly bool m_disconnectOnInactivity;
		private System.TimeSpan m_receiveTimeout;
		#endregion

		#region Properties
		public bool IsConnected
		{
			get { return m_tcpClient != null && m_tcpClient.Connected; }
		}

		public string Name { get; private set; }
		public ILockPort LockingPort { get { return m_lockingPort; } }
		private ILockPort m_lockingPort = CcrLock.BuildLockPort();
		#endregion

		#region Constructors & Destructors
		public ProtocolClient(string name, DispatcherQueue dispatcherQueue, bool disconnectOnInactivity = false)
		{
			Name					= name;
			m_disconnectOnInactivity = disconnectOnInactivity;
			m_dispatcherQueue		= dispatcherQueue;
			m_receptionBuffer		= new byte[ReceptionBufferSize];
			m_pingTimer				= new Timer(OnPingExpired);
		}

		protected override void Dispose(bool disposing)
		{
			if (!m_isDisposed)
			{
				if (disposing)
				{
					if (m_pingTimer != null)
						m_pingTimer.Dispose();

					if (m_tcpClient != null)
						m_tcpClient.Close();
				}

				m_isDisposed = true;
			}
		}
		#endregion

		#region Public Delegates
		public delegate void ResponseCallback(string s);
		#endregion

		#region Private Methods
		private void OnPingExpired(object state)
		{
			if (!m_isRunning || m_isDisposed)
				return;

			Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(DoPing));
		}

		private IEnumerator<ITask> DoPing()
		{
			var responseMsg = new ResponseMsg {ResponseParams = new ResponseParams()};

			string pingResponse = null;

			yield return new SafeIterativeTask(() => SendReceiveCommand(Protocol.PingCommand, s => pingResponse = s, responseMsg, false, true));

			// A Disconnect during the ping clears m_isRunning; stopping here keeps the timer from
			// being rearmed.
			if (!m_isRunning)
				yield break;

			if (responseMsg.IsOk() && Protocol.IsPingReply(pingResponse))
				m_pingTimer.Change(PingTimeout, -1);
			else
			{
				Disconnect();
				FireOnDebugWarning("{0} - Ping failed.", Name);
			}

			// Example with disconnectOnInactivity: ping 1 sets the flag, and if no command runs
			// before ping 2, that ping finds the flag still set and drops the session.
			if (m_disconnectOnInactivity && m_disconnect)
				Disconnect();
			else
				m_disconnect = true;
		}

		/// <summary>
		/// Only the first of the three receivers fires: the byte count, the read error or the
		/// timer. On timeout the client is closed and a TimeoutException goes to onFailed, so
		/// callers handle a single failure path.
		/// </summary>
		private Choice ReadWithTimeout(PortSet<int, System.Exception> read, Handler<int> onRead, Handler<System.Exception> onFailed)
		{
			var timeoutPort = new Port<System.DateTime>();
			m_dispatcherQueue.EnqueueTimer(m_receiveTimeout, timeoutPort);
			return Arbiter.Choice(
				Arbiter.Receive(false, (Port<int>)read, onRead),
				Arbiter.Receive(false, (Port<System.Exception>)read, onFailed),
				Arbiter.Receive(false, timeoutPort, time =>
				{
					// Closing the client ends the pending read.
					m_tcpClient.Close();
					onFailed(new System.TimeoutException("Receive timed out."));
				}));
		}

		#endregion

		#region Public Methods
		public void StartTimer()
		{
			m_isRunning = true;
			m_pingTimer.Change(PingTimeout, -1);
		}

		public void StopTimer()
		{
			m_isRunning = false;
			m_pingTimer.Change(-1, -1);
		}

		public IEnumerator<ITask> Connect(IPAddress remoteIp, int controlPort, ResponseMsg responseMsg, bool skipError = false, double timeoutInSeconds = 120.0)
		{
			m_disconnect		= false;
			m_remoteEndPoint	= new IPEndPoint(remoteIp, controlPort);

			FireOnDebugInfo("{0} - Connecting session to {1}:{2}", Name, remoteIp, controlPort);

			m_tcpClient					= new TcpClient();
			// The same limit is set on the socket and kept for ReadWithTimeout; for example, 120 s
			// becomes 120000 ms.
			m_tcpClient.ReceiveTimeout	= System.Convert.ToInt32(System.TimeSpan.FromSeconds(timeoutInSeconds).TotalMilliseconds);
			m_receiveTimeout			= System.TimeSpan.FromSeconds(timeoutInSeconds);

			Port<EmptyValue> connectedPort = null;
			var failedPort = new Port<System.Exception>();
			ApmToCcrAdapters.Connect(m_tcpClient, remoteIp, controlPort, ref connectedPort, ref failedPort);

			// Waits for whichever port the adapter posts to; only a failure marks responseMsg, so
			// it stays OK on success.
			yield return Arbiter.Choice
			(
				Arbiter.Receive(false, connectedPort, emptyValue => {/* BeginConnect succeeded OR aggregation of result returns error otherwise */}),
				Arbiter.Receive(false, failedPort, exception =>
				{
					responseMsg.SetErrorInfo(StatusCode.CommunicationFailure, exception.Message);
					if (!skipError)
						FireOnDebugError(exception.Message);
				})
			);

			if (responseMsg.IsOk())
			{
				StartTimer();
				FireOnDebugInfo("{0} - Session established with {1}:{2}", Name, remoteIp, controlPort);
			}
		}

		public void Disconnect()
		{
			FireOnDebugInfo("{0} - Disconnecting session from {1}", Name, m_remoteEndPoint);

			StopTimer();
			if (m_tcpClient != null && m_tcpClient.Connected)
			{
				m_tcpClient.Close();
			}

			FireOnDebugInfo("{0} - Session disconnected", Name);
		}

		public IEnumerator<ITask> ReceiveCommand(ResponseCallback responseCallback, ResponseMsg responseMsg, bool outputTrace = true, bool isPing = false)
		{
			if (!isPing)
				m_disconnect = false;

			// When not connected, the callback gets an empty string and responseMsg is left as it
			// was.
			if (!m_tcpClient.Connected)
			{
				responseCallback(string.Empty);
				yield break;
			}

			var stream		= m_tcpClient.GetStream();
			var bytesRead	= 0;

			var read = ApmToCcrAdapters.Read(stream, m_receptionBuffer, 0, m_receptionBuffer.Length);
			yield return ReadWithTimeout(read,
				numberOfBytes => bytesRead = numberOfBytes,
				exception =>
				{
					responseMsg.SetErrorInfo(StatusCode.CommunicationFailure, exception.Message);
					FireOnDebugError(exception.Message);
				}
			);

			if (!responseMsg.IsOk())
			{
				responseCallback(string.Empty);
				yield break;
			}

			byte[] dataReceived;
			int bytesToDecode;

			// A full buffer means the reply may be longer. Example: a 25000-byte reply read as
			// 10240, 10240 and 4520 bytes stops at the short chunk and decodes all 25000 bytes.
			if (bytesRead == ReceptionBufferSize)
			{
				var receivedData = new List<byte>();
				receivedData.AddRange(m_receptionBuffer);

				bytesToDecode = bytesRead;

				do
				{
					var continuationReceptionBuffer = new byte[ReceptionBufferSize];
					read = ApmToCcrAdapters.Read(stream, continuationReceptionBuffer, 0, continuationReceptionBuffer.Length);
					yield return ReadWithTimeout(read,
						numberOfBytes => bytesRead = numberOfBytes,
						exception =>
						{
							responseMsg.SetErrorInfo(StatusCode.CommunicationFailure, exception.Message);
							FireOnDebugError(exception.Message);
						}
					);

					if (!responseMsg.IsOk())
					{
						responseCallback(string.Empty);
						yield break;
					}

					receivedData.AddRange(new System.ArraySegment<byte>(continuationReceptionBuffer, 0, bytesRead));
					bytesToDecode += bytesRead;

				} while (bytesRead == ReceptionBufferSize);


				dataReceived = receivedData.ToArray();
			}
			else
			{
				dataReceived	= m_receptionBuffer;
				bytesToDecode	= bytesRead;
			}

			// Replies are decoded as ASCII. Only bytesToDecode bytes count, since
			// m_receptionBuffer keeps older data past them.
			var text = Encoding.ASCII.GetString(dataReceived, 0, bytesToDecode);

			if (outputTrace)
				FireOnDebugInfo("{1} Received: {0}", text, Name);

			responseCallback(text);
		}

		public IEnumerator<ITask> SendCommand(byte[] commandData, ResponseMsg responseMsg, bool outputTrace = true, bool isPing = false)
		{
			if (!isPing)
				m_disconnect = false;

			// Nothing is sent when disconnected and responseMsg stays OK, so SendReceiveCommand
			// goes on to ReceiveCommand, which hands back an empty string.
			if (m_tcpClient.Connected)
			{
				if (outputTrace)
					FireOnDebugInfo("{1} Sending: {0}", Encoding.ASCII.GetString(commandData), Name);

				var write = ApmToCcrAdapters.Write(m_tcpClient.GetStream(), commandData, 0, commandData.Length);
				yield return Arbiter.Choice(write,
					emptyValue => { /* Write succeeded. Nothing to do. */},
					exception => 
					{
						responseMsg.SetErrorInfo(StatusCode.CommunicationFailure, exception.Message);
						FireOnDebugError(exception.Message);
					}
				);
			}
		}

		public IEnumerator<ITask> SendReceiveCommand(byte[] commandData, ResponseCallback responseCallback, ResponseMsg responseMsg, bool outputTrace = true, bool isPing = false)
		{
			// The lock port is shared by every caller on this client, so a ping and a command
			// queue up instead of mixing their reply bytes.
			using (var ccrLock = new CcrLock(m_lockingPort))
			{
				yield return ccrLock.Lock();

				yield return new SafeIterativeTask(() => SendCommand(commandData, responseMsg, outputTrace, isPing));

				// A failed send skips the receive, leaving the callback uncalled and its target
				// unchanged.
				if (responseMsg.IsOk())
					yield return new SafeIterativeTask(() => ReceiveCommand(responseCallback, responseMsg, outputTrace, isPing));
			}
		}
		#endregion
	}
}
