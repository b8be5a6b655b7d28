using System.Collections.Generic;
using Microsoft.Ccr.Core;
using Cameras.Common.Parameters;
using UnitDriverCommon;
using UnitDriverBase;

namespace UnitDriverBase
{
	/// <summary>
	/// Bridges a serial device over TCP. Received bytes go to the driver as GenericData events, and
	/// client errors go to it as error responses.
	/// </summary>
	public class VirtualSerialClient : System.IDisposable
	{
		protected AsyncTcpClient m_ATCPClient;
		protected IUnitDriverCallbacks m_driverCallbacks;
		protected ConnectParams m_connectParams;
		protected EntityCaps m_UnitCaps;
		protected EntityCaps m_EntityCaps;
		/// <summary>
		/// Default port. Start overwrites it from the entity's Prop_TCP_Port parameter.
		/// </summary>
		protected int m_TcpPort = 22344;

		protected bool m_RestartRequired;

		public bool RestartRequired
		{
			get
			{
				// Reported only while started, so after Stop a pending restart is not reported.
				return (m_RestartRequired && m_Started);
			}
		}
		protected bool m_Started;
		protected bool m_isDisposed;

		public VirtualSerialClient(IUnitDriverCallbacks driverCallbacks, EntityCaps unitCaps, EntityCaps entityCaps, ConnectParams connectParams)
		{
			// Create a new instance of the AsyncTcpClient object
			m_ATCPClient = new AsyncTcpClient();

			{
				m_driverCallbacks = driverCallbacks;
				m_UnitCaps = unitCaps;
				m_connectParams = connectParams;
				m_EntityCaps = entityCaps;
			}

			// Register for events
			m_ATCPClient.OnDataReceived += new AsyncTcpClient.OnDataReceivedDelegate(ProcessReceivedData);
			m_ATCPClient.OnError += new AsyncTcpClient.OnErrorDelegate(ProcessErrorReceived);
		}

		~VirtualSerialClient()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		public void Dispose()
		{
			// Dispose of the managed and unmanaged resources
			Dispose(true);

			// Tell the garbage collector that the object doesn't require any
			// cleanup when collected since Dispose was called explicitly.
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(
			bool disposing)
		{
			// If the object state is not already disposed then proceed.
			if(!m_isDisposed)
			{
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if(disposing && m_ATCPClient != null)
				{
					// De-register for events
					m_ATCPClient.OnDataReceived -= new AsyncTcpClient.OnDataReceivedDelegate(ProcessReceivedData);
					m_ATCPClient.OnError -= new AsyncTcpClient.OnErrorDelegate(ProcessErrorReceived);
					// Handlers are detached before the client is disposed. Both handlers also
					// check m_isDisposed for callbacks already in flight.
					m_ATCPClient.Dispose();
				}

				// Indicate that the object has been disposed.
				m_isDisposed = true;
			}
		}


		public virtual void Start()
		{
			// Start the ATCPClient
			try
			{
				((GenericParamValuePair<ParameterType>)m_EntityCaps.InternalParams[ParameterType.Prop_TCP_Port]).TryGetIntValue(ref m_TcpPort);

				// Reached only if the port lookup does not throw. Otherwise m_Started keeps its
				// value, yet the client below still starts on the default port.
				m_Started = true;
				m_RestartRequired = false;
			}
			catch(System.Exception)
			{
			}

			m_ATCPClient.Start(m_connectParams.IPv4Obj, m_TcpPort);
		}

		public virtual void Restart()
		{
			// Restart the ATCPClient
			m_ATCPClient.Restart();
			// m_Started is left as is; only the pending flag is cleared.
			m_RestartRequired = false;
		}

		public virtual void Stop()
		{
			// Stop the ATCPClient
			m_ATCPClient.Stop(); 
			m_Started = false;
		}

		public IEnumerator<ITask> SendUsingCcr(byte[] data)
		{
			yield return new SafeIterativeTask(() => m_ATCPClient.SendUsingCcr(data));
		}

		#region Receiving data

		// This approach processes the echo data as soon as it has been received.
		protected virtual void ProcessReceivedData(byte[] receivedData)
		{
			// Data arriving after disposal is dropped.
			if(m_isDisposed)
			{
				return;
			}

			try
			{
				CreateAndSendEvent(receivedData);
			}
			catch (System.Exception ex)
			{
				// Forwarding failures are reported through the same path as client errors, tagged
				// with this method's name.
				ProcessErrorReceived("ProcessReceivedData", ex);
			}
		}

		protected void CreateAndSendEvent(byte[] eventData)
		{
			OnEvent eventParams = new OnEvent();
			eventParams.EventType = EventType.GenericData;
			eventParams.EntityGuid = m_EntityCaps.Guid;
			eventParams.hexData = eventData;
			// The event carries the entity GUID but is sent under the unit GUID.
			m_driverCallbacks.SendBackEvent(m_UnitCaps.Guid, eventParams);
		}

		protected void ProcessErrorReceived(string functionName, System.Exception ex)
		{
			if (m_isDisposed)
			{
				return;
			}

			try
			{
				ResponseMsg responseMsg = new ResponseMsg(m_EntityCaps.Guid, 0u);

				responseMsg.SetErrorInfo(StatusCode.UnknownError, "Exception occurred in AsyncTCPClient in function " + functionName + ": " + ex.Message);
				// Sent under the unit GUID, while the response itself carries the entity GUID.
				// Failures are swallowed so that error reporting never throws back into the
				// client.
				m_driverCallbacks.SendBackError(m_UnitCaps.Guid, responseMsg.ResponseParams); 
			}
			catch(System.Exception)
			{
			}
		}
		#endregion
	}
}
