using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace GarvoNo.Sdk.Playback
{
	/// <summary>
	/// Receives recorded video over an inbound TCP connection and writes it to a local file, one
	/// download at a time.
	/// </summary>
	internal sealed class DownloadManager : DebugTraceBase
	{
		#region Private Fields
		private const int BaseListeningPort = 57000;
		/// <summary>
		/// Shared across instances and not synchronized; used only to tell instances apart in
		/// traces.
		/// </summary>
		private static int m_counter = 1;

		private readonly byte[] m_payloadBuffer = new byte[50000];
		private readonly string m_localInputCachePath;
		/// <summary>
		/// Starts signalled so Close does not block when no download has been set up.
		/// </summary>
		private readonly ManualResetEvent m_downloadInProgress = new ManualResetEvent(true);
		private readonly Stopwatch m_stopwatch;
		private readonly StorageController m_storageController;
		private readonly TcpListener m_tcpListener;

		private DateTime m_endTime;
		private FileStream m_fileStream;
		private readonly int m_id;
		private int m_sequenceId;
		private int m_downloadId;
		private DateTime m_startTime;
		private DispatcherQueue m_dispatcherQueue;
		#endregion

		#region Events
		public event EventHandler<DownloadCompleted> DownloadCompleted;
		#endregion

		#region Properties
		public bool DownloadStarted { get; private set; }
		public TimeSpan Duration { get { return m_stopwatch.Elapsed; } }
		public int Fps { get; private set; }
		public string InputName { get; private set; }
		public int Port { get; private set; }
		#endregion

		public DownloadManager(string downloadLocation, string inputName, int fps, int port, DispatcherQueue dispatcherQueue)
		{
			m_dispatcherQueue = dispatcherQueue;

			m_id = m_counter++;

			FireOnDebugInfo("DownloadManager {1} created for location {0}", downloadLocation, m_id);

			InputName = inputName;
			Fps = fps;

			DownloadStarted = false;

			//Prepare the time counter
			m_stopwatch = new Stopwatch();

			Port = port;

			bool connected = false;
			// Tries successive ports until one can be bound; Port then holds the port actually
			// used, which is passed to the device in RemoteCopy.
			while (!connected)
			{
				try
				{
					m_tcpListener = new TcpListener(IPAddress.Any, Port);
					m_tcpListener.Start();
					connected = true;
				}
				catch (Exception)
				{
					Port = Port + 1;
				}
			}

			m_localInputCachePath = downloadLocation;

			//Create the storage controller
			m_storageController = new StorageController(m_dispatcherQueue);
			RegisterDebugCallbacks(m_storageController);
		}

		protected override void Dispose(bool disposing)
		{
			if (!m_isDisposed)
			{
				if (disposing)
				{
					if (m_stopwatch != null)
						m_stopwatch.Stop();

					if (m_storageController != null)
					{
						UnregisterDebugCallbacks(m_storageController);
						m_storageController.Dispose();
					}

					if (m_tcpListener != null)
						m_tcpListener.Stop();

					CloseFile();
				}

				m_isDisposed = true;
			}
		}

		/// <summary>
		/// Method that is called by ThreadPool event
		/// Initialize the local file and start ask from the input to start streaming data to it
		/// </summary>
		/// <param name="threadContext"></param>
		public void OnStartTransfer(object threadContext)
		{
			try
			{
				var localFile = string.Empty;
				DownloadedFile downloadedFile;
				var succeeded = false;

				try
				{
					//Add the stream to the segment
					var fileName	= string.Format("{0}__{1}_{2}.wavelet", m_startTime.ToString("yyyyMMdd-hhmmss"), m_endTime.ToString("yyyyMMdd-hhmmss"), Guid.NewGuid());
					localFile		= Path.Combine(m_localInputCachePath, fileName);

					m_fileStream = File.OpenWrite(localFile);

					FireOnDebugInfo("DownloadManager {3} setup Start={0} End={1} File={2}", m_startTime.ToString("u"), m_endTime.ToString("u"), fileName, m_id);

					var responseMsg = new ResponseMsg { ResponseParams = new ResponseParams() };

					string downloadResponse = null;
					// The device connects back to Port and streams data, which OnReceiveCompleted
					// writes into m_fileStream while this call is pending.
					CcrHelpers.CcrSyncTask(m_dispatcherQueue, new SafeIterativeTask( () => m_storageController.RemoteCopy(InputName, m_startTime, m_endTime, Fps, Port, s => downloadResponse = s, responseMsg) ));

					Response.Validate(downloadResponse, "Could not seek sequence at the specified time.");
					succeeded = true;
				}
				catch (Exception ex)
				{
					FireOnDebugError("Error while downloading.  Details: {0}", ex.ToString());
				}
				finally
				{
					m_stopwatch.Stop();

					// The file is closed before the download is said to be over, so Close and
					// Dispose never close it at the same time, and before the completion event so
					// handlers can open it.
					CloseFile();
					m_downloadInProgress.Set();
				}

				FireOnDebugInfo("DownloadManager {3} complete Start={0} End={1} File={2}", m_startTime.ToString("u"), m_endTime.ToString("u"), localFile, m_id);

				downloadedFile = new DownloadedFile(localFile, m_startTime, m_endTime);
				DownloadStarted = false;

				var downloadedHandler = DownloadCompleted;
				if (downloadedHandler != null)
					downloadedHandler(this, new DownloadCompleted(downloadedFile, m_sequenceId, m_downloadId, succeeded));
			}
			catch (Exception ex)
			{
				FireOnDebugError("Error on OnStartTransfer.  {0}", ex.ToString());
			}
		}

		/// <summary>
		/// Stream incoming data to the open file
		/// </summary>
		/// <param name="ar"></param>
		private void OnReceiveCompleted(IAsyncResult ar)
		{
			try
			{
				var socket		= (Socket)ar.AsyncState;
				var readBytes	= socket.EndReceive(ar);

				// A zero-byte read means the sender closed the connection, so receiving stops
				// there.
				if (readBytes > 0)
				{
					m_fileStream.Write(m_payloadBuffer, 0, readBytes);
					socket.BeginReceive(m_payloadBuffer, 0, m_payloadBuffer.Length, SocketFlags.None, OnReceiveCompleted, socket);
				}
			}
			catch (Exception ex)
			{
				FireOnDebugError("Error on socket async operation.  {0}", ex.ToString());
			}
		}

		/// <summary>
		/// Setup async receive callback with the incoming connection
		/// </summary>
		/// <param name="ar"></param>
		private void OnSocketConnected(IAsyncResult ar)
		{
			try
			{
				var socket = ((TcpListener)ar.AsyncState).EndAcceptSocket(ar);

				FireOnDebugInfo("DownloadManager {1} received connection from {0}", socket.RemoteEndPoint.ToString(), m_id);
				socket.BeginReceive(m_payloadBuffer, 0, m_payloadBuffer.Length, SocketFlags.None, OnReceiveCompleted, socket);

				// Accepting again allows later downloads to connect on the same listener.
				m_tcpListener.BeginAcceptSocket(OnSocketConnected, m_tcpListener);
			}
			catch (Exception ex)
			{
				FireOnDebugError("Error on socket connection.  {0}", ex.ToString());
			}
		}

		/*****************************************************************
		 * Public interface to DownloadManager
		 *****************************************************************/

		/// <summary>
		/// Attempt to connect this segment to the SDK Conductor to query for a valid source input
		/// </summary>
		/// <param name="serverAddress">address of the SDK Conductor</param>
		/// <returns>Result of the connection</returns>
		public IEnumerator<ITask> Init(string serverAddress, ResponseMsg responseMsg)
		{
			// Start listening for connection on the Download Listen Port request
			m_tcpListener.BeginAcceptSocket(OnSocketConnected, m_tcpListener);

			yield return new SafeIterativeTask ( () => m_storageController.Connect(serverAddress, responseMsg) );
		}

		/// <summary>
		/// Stop any downloading and close this DownloadManager
		/// </summary>
		public void Close()
		{
			//Make sure we're not in the middle of a download
			m_downloadInProgress.WaitOne();

			//Close the port listening
			m_tcpListener.Stop();
			
			//Disconnect from the SDK Conductor
			m_storageController.Disconnect();

			CloseFile();
		}

		/// <summary>
		/// Closes the downloaded file once, whichever thread gets to it first.
		/// </summary>
		private void CloseFile()
		{
			var fileStream = Interlocked.Exchange(ref m_fileStream, null);
			if (fileStream != null)
				fileStream.Dispose();
		}

		/// <summary>
		/// Ignored while a download is running; only one transfer is in flight per manager.
		/// </summary>
		public void Setup(DateTime startTime, DateTime endTime, int sequenceId, int downloadId)
		{
			//Lets see if we're in the middle of downloading
			if (!DownloadStarted)
			{
				DownloadStarted = true;
				m_startTime		= startTime;
				m_endTime		= endTime;
				m_sequenceId	= sequenceId;
				m_downloadId	= downloadId;

				m_stopwatch.Start();
				// Reset before queuing so Close waits even if the worker has not started yet.
				m_downloadInProgress.Reset();

				ThreadPool.QueueUserWorkItem(OnStartTransfer, this);
			}
		}
	}
}
