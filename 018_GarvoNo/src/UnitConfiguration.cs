/*
 * XML-serializable description of a unit: its model, serial number and software version, plus its
 * network adapters and video ports. XmlArrayItem names each array element NetworkAdapter or
 * VideoPort. Each VideoPort can lazily create a LiveVideoController for its name and TCP port.
 */
using System.Xml.Serialization;
using GarvoNo.Sdk.Live;
using Microsoft.Ccr.Core;

namespace GarvoNo
{
	[XmlRoot]
	public sealed class UnitConfiguration
	{
		#region Properties
		public string ModelName { get; set; }

		[XmlArray]
		[XmlArrayItem("NetworkAdapter", typeof(NetworkAdapter))]
		public NetworkAdapter[] NetworkAdapters { get; set; }

		public string SerialNumber { get; set; }
		public string SoftwareVersion { get; set; }

		[XmlArray]
		[XmlArrayItem("VideoPort", typeof(VideoPort))]
		public VideoPort[] VideoPorts { get; set; }
		#endregion

		/// <summary>
		/// Options for Ripple Network Adpater
		/// </summary>
		[XmlRoot]
		public sealed class NetworkAdapter
		{
			#region Properties
			public string DefaultGateway { get; set; }
			public string IpAddress { get; set; }
			public string MacAddress { get; set; }
			public string Name { get; set; }
			public string SubnetMask { get; set; }
			#endregion

			/// <summary>
			/// Falls back from Name to IpAddress to MacAddress, skipping null or empty values, and
			/// ends with a fixed placeholder.
			/// </summary>
			public override string ToString()
			{
				if (!string.IsNullOrEmpty(Name))
					return Name;

				if (!string.IsNullOrEmpty(IpAddress))
					return IpAddress;

				if (!string.IsNullOrEmpty(MacAddress))
					return MacAddress;

				return "<Unknown adapter>";
			}
		}

		/// <summary>
		/// Options for Ripple Video Board
		/// </summary>
		[XmlRoot]
		public sealed class VideoPort
		{
			#region Private Fields
			private LiveVideoController m_liveVideoController;
			private DispatcherQueue m_dispatcherQueue;
			#endregion

			#region Properties
			public int InputId { get; set; }
			public bool ActiveInput { get; set; }

			public int Bandwidth { get; set; }

			public bool Enabled { get; set; }

			public string Format { get; set; }

			public string ImageSize { get; set; }
			public bool IsInput { get; set; }
			public bool IsOutput { get; set; }

			public string Name { get; set; }

			public int PortNumber { get; set; }
			public int SlotNumber { get; set; }

			public int Status { get; set; }
			public int TcpPort { get; set; }
			#endregion

			#region Internal Properties
			/// <summary>
			/// XmlIgnore keeps the controller out of serialization. It is built on first access
			/// from the Name and TcpPort of that moment, so later changes to them do not reach it.
			/// </summary>
			[XmlIgnore]
			internal LiveVideoController LiveVideoController
			{
				get { return m_liveVideoController ?? (m_liveVideoController = new LiveVideoController(Name, TcpPort, m_dispatcherQueue)); }
			}
			#endregion

			public VideoPort(DispatcherQueue dispatcherQueue)
			{
				m_dispatcherQueue = dispatcherQueue;
			}

			/// <summary>
			/// XmlSerializer needs this constructor. Ports built through it keep a null dispatcher
			/// queue, which the lazily built controller then receives.
			/// </summary>
			public VideoPort()
			{
			}

			public override string ToString()
			{
				// Example: Name "In1", Format "PAL", ImageSize "4CIF" and TcpPort 5000 give "In1
				// [PAL - 4CIF - port:5000]"; without a name the result reads like "Port #2 on slot
				// #1".
				if (!string.IsNullOrEmpty(Name))
					return string.Format("{0} [{1} - {2} - port:{3}]", Name, Format, ImageSize, TcpPort);

				return string.Format("Port #{0} on slot #{1}", PortNumber, SlotNumber);
			}
		}
	}
}
