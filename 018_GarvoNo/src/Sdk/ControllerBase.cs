/*
 * Base for named controllers that each own one ProtocolClient bound to a fixed control port.
 * Connect parses the server string as an IP address and runs the client's connect iterator. Only
 * when the response message reports success does it run the OnConnected hook that subclasses
 * override. Disconnect closes the session and then calls OnDisconnected. The client's debug
 * callbacks are registered at construction and unregistered in Dispose before the client is
 * disposed.
 */
using System.Collections.Generic;
using System.Net;
using Microsoft.Ccr.Core;
using UnitDriverBase;

namespace GarvoNo.Sdk
{
	internal abstract class ControllerBase : DebugTraceBase
	{
		#region Private Fields
		private readonly int m_controlPort;
		private readonly string m_name;
		private readonly ProtocolClient m_protocolClient;
		#endregion

		#region Protected ReadOnly Fields
		protected ProtocolClient ProtocolClient { get { return m_protocolClient; } }
		#endregion

		#region Properties
		public bool IsConnected { get { return m_protocolClient.IsConnected; } }
		#endregion

		#region Constructors & Destructors
		protected ControllerBase(string name, int controlPort, DispatcherQueue dispatcherQueue, bool disconnectOnInactivity = false)
		{
			m_name = name;
			m_controlPort = controlPort;
			// The inactivity flag is passed through unchanged; when true, the client drops a
			// session that sees no non-ping traffic between two pings.
			m_protocolClient = new ProtocolClient(name, dispatcherQueue, disconnectOnInactivity);
			RegisterDebugCallbacks(m_protocolClient);
		}

		protected override void Dispose(bool disposing)
		{
			if (!m_isDisposed)
			{
				if (disposing)
				{
					if (m_protocolClient != null)
					{
						UnregisterDebugCallbacks(m_protocolClient);
						m_protocolClient.Dispose();
					}
				}

				m_isDisposed = true;
			}
		}
		#endregion

		#region Public Methods
		public IEnumerator<ITask> Connect(string server, ResponseMsg responseMsg, bool skipError = false, double timeoutInSeconds = 120.0)
		{
			FireOnDebugInfo("{0}: Connecting to {1}", m_name, server);
			// IPAddress.Parse accepts only a literal address and throws FormatException for
			// anything else, such as a host name, before any connection is attempted.
			var serverAddress = IPAddress.Parse(server);

			yield return new SafeIterativeTask(() => m_protocolClient.Connect(serverAddress, m_controlPort, responseMsg, skipError, timeoutInSeconds));

			if (responseMsg.IsOk())
			{
				FireOnDebugInfo("{0}: Connected to {1}", m_name, server);
				yield return new SafeIterativeTask(() => OnConnected(responseMsg));
			}
		}

		public void Disconnect()
		{
			FireOnDebugInfo("{0}: Disconnecting", m_name);
			m_protocolClient.Disconnect();
			FireOnDebugInfo("{0}: Disconnected", m_name);

			OnDisconnected();
		}
		#endregion

		#region Protected Virtual Methods
		protected virtual IEnumerator<ITask> OnConnected(ResponseMsg responseMsg)
		{
			FireOnDebugInfo("Connected");
			yield break;
		}

		protected virtual void OnDisconnected()
		{
			FireOnDebugInfo("Disconnected");
		}
		#endregion

		#region Overridden Methods
		public override string ToString()
		{
			return string.Format("{0} [port:{1}]", m_name, m_controlPort);
		}
		#endregion
	}
}
