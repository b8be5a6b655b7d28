/*
 * Abstract UDP receiver that binds to ReceptionPort on all interfaces, optionally joins a
 * multicast group, and passes each received datagram to the OnDataReceived event. StartReceiving
 * creates the client and posts the first asynchronous receive. The static ReceiveCallback then
 * hands over each datagram and reposts the receive, carrying the client, the event forwarder and a
 * shared closed flag in a UdpState. StopReceiving and Dispose close the client, and the shared
 * flag lets a pending callback see the stop and quit instead of reposting. Derived classes supply
 * SetConfig.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Cameras.Common.Parameters;

namespace UnitDriverCommon
{
	public abstract class GenericUdpListener<TParamValuePairContainer,TParamValuePair,TParameterTypeEnum> : IGenericDataReceiver<TParamValuePairContainer,TParamValuePair,TParameterTypeEnum>, IDisposable
		where TParamValuePairContainer : GenericParamValuePairContainer<TParamValuePair, TParameterTypeEnum> where TParamValuePair : GenericParamValuePair<TParameterTypeEnum> where TParameterTypeEnum : struct, IConvertible, IComparable
	{
		public const int DefaultReceptionPort = 1024;
		public event DataReceived OnDataReceived;
		public IPAddress MulticastGroup { get; set; }
		protected int ReceptionPort { get; set; }

		~GenericUdpListener()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_isDisposed)
			{
				if (disposing && m_udpListener != null)
				{
					m_udpListener.Close();
				}
				m_isDisposed = true;
			}
		}

		public bool IsReceiving()
		{
			return m_udpListener != null && m_udpListener.Client != null && m_udpListener.Client.IsBound;
		}

		public bool StartReceiving()
		{
			var result = false;
			try
			{
				var receivingUdpClient = new UdpClient();
				var receivingEndPoint = new IPEndPoint(IPAddress.Any, 0);
				// The delegate reads OnDataReceived at each datagram, so handlers added after
				// starting still get data. Closed is the same RefBoolean object the listener
				// holds, so the write in StopReceiving is seen by the callbacks.
				UdpState udpState = new UdpState() { EndPoint = receivingEndPoint, Client = receivingUdpClient, Closed = m_closed, DataCallback = delegate(byte[] buffer, int size) { if (OnDataReceived != null) OnDataReceived(buffer, size); } };
				// m_closed starts out true, so it must be cleared before BeginReceive or the first
				// callback would return without reading anything.
				m_closed.Value = false;
				receivingUdpClient.ExclusiveAddressUse = false; // necessary for multicast addresses to coexist with others
				receivingUdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				receivingUdpClient.Client.Bind(new IPEndPoint(IPAddress.Any, ReceptionPort));
				if (MulticastGroup != null)
				{
					receivingUdpClient.JoinMulticastGroup(MulticastGroup);
				}
				receivingUdpClient.BeginReceive(ReceiveCallback, udpState);

				m_udpListener = receivingUdpClient;
				result = true;
			}
			catch (Exception)
			{
			}

			// Any failure during setup yields false and leaves m_udpListener unchanged.
			return result;
		}

		public bool StopReceiving()
		{
			if (m_udpListener != null)
			{
				m_closed.Value = true;
				m_udpListener.Close();
				m_udpListener = null;
			}
			return true;
		}

		/// <summary>
		/// Each datagram is passed on and a new receive is posted; after an exception a new
		/// receive is still posted unless the listener has been closed.
		/// </summary>
		public static void ReceiveCallback(IAsyncResult ar)
		{
			if (ar == null || ar.AsyncState == null)
			{
				return;
			}
			try
			{
				var state = ar.AsyncState as UdpState;
				if (state == null)
				{
					return;
				}
				var receivingUdpClient = state.Client;
				var endPoint = state.EndPoint;

				// Returning here without reposting is what ends the receive loop after
				// StopReceiving.
				if (receivingUdpClient == null || receivingUdpClient.Client == null || state.Closed.Value)
				{
					return;
				}

				var receiveBytes = receivingUdpClient.EndReceive(ar, ref endPoint);
				state.DataCallback(receiveBytes, receiveBytes.Length);
				receivingUdpClient.BeginReceive(ReceiveCallback, state);
			}
			catch (Exception)
			{
				var state = ar.AsyncState as UdpState;
				if (state != null && state.Client != null && !state.Closed.Value)
				{
					try
					{
						state.Client.BeginReceive(ReceiveCallback, state);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private class UdpState
		{
			public IPEndPoint EndPoint { get; set; }
			public UdpClient Client { get; set; }
			public RefBoolean Closed { get; set; }
			public DataReceived DataCallback { get; set; }
		}

		private class RefBoolean
		{
			/// <summary>
			/// volatile because the flag is written by the caller of StopReceiving and read on
			/// callback threads.
			/// </summary>
			public volatile bool Value = true;
		}

		protected GenericUdpListener()
		{
		}

		public abstract bool SetConfig(TParamValuePairContainer paramValuePairContainer);

		private readonly RefBoolean m_closed = new RefBoolean();
		private UdpClient m_udpListener;
		private bool m_isDisposed;
	}
}
