using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Xml;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFCommunicationLayer.Discovery
{
	/// <summary>
	/// Sends a WS-Discovery probe
	/// <code>http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</code>
	/// and handles the resulting <code>http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches</code> announcements.
	/// </summary>
	public class DiscoveryProbe : IDisposable
	{
		private const string ScopeOnvif = @"onvif://www.onvif.org";
		private const string ScopeLocation = @"/location/";
		private const string ScopeHardware = @"/hardware/";
		private const string ScopeName = @"/name/";
		private const string ScopeManufacturer = @"/manufacturer/";
		private const string ScopeType = @"/type";
		private const string ScopeTypeVideoEncoder = @"/video_encoder";
		private const string ScopeTypePtz = @"/ptz";
		private const string ScopeTypeAudioEncoder = @"/audio_encoder";
		private const string ScopeTypeVideoAnalytics = @"/video_analytics";

		/// <summary>
		/// Default response delay in seconds, used by the SendProbe overload without a timeout.
		/// </summary>
		private const double ProbeTimeout = 20;

		public delegate void DeviceFoundHandler(OnDiscoveryEvent discoveryEvent);
		public delegate void ErrorHandler();
		public delegate void ProbeCompletedHandler(DiscoveryProbe probe);

		/// <summary>
		/// A service was discovered
		/// </summary>
		public event DeviceFoundHandler DeviceFound;
		/// <summary>
		/// Runs on the discovery callback thread. An exception thrown by a handler is swallowed in
		/// ServiceFound.
		/// </summary>
		public void InvokeDeviceFound(OnDiscoveryEvent onDiscoveryEvent)
		{
			//copy to temp var to avoid race
			DeviceFoundHandler handler = DeviceFound;
			if (handler != null)
				handler(onDiscoveryEvent);
		}

		/// <summary>
		/// The probe has completed. No more announcements will be coming in.
		/// </summary>
		public event ProbeCompletedHandler ProbeCompleted;
		public void InvokeProbeCompleted()
		{
			//copy to temp var to avoid race
			ProbeCompletedHandler handler = ProbeCompleted;
			if (handler != null)
				handler(this);
		}

		private DiscoveryClient m_serviceFinder;
		private DiscoveryCommand m_pendingDiscoveryCommand;
		private bool m_disposed;

		//always work with thread safe dictionary due to duplicates which can occur
		//(Duplicates can occur on Phase 4 where multiple EndpointDiscoveryMetadata instances can have same Address value
		//(http://msdn.microsoft.com/en-us/library/system.servicemodel.discovery.endpointdiscoverymetadata.aspx)
		private readonly ThreadSafeDictionary<EndpointDiscoveryMetadata, EndpointDiscoveryMetadata> m_discoveredEndpoints =
			new ThreadSafeDictionary<EndpointDiscoveryMetadata, EndpointDiscoveryMetadata>(new EndPointAddressComparer());

		/// <summary>
		/// The finalizer only sets the flag. The client is released only through Dispose().
		/// </summary>
		~DiscoveryProbe()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Handlers are removed before the client is disposed, and m_disposed makes both handlers
		/// return early if a callback still arrives.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					if (m_serviceFinder != null)
					{
						m_serviceFinder.FindCompleted -= FindCompleted;
						m_serviceFinder.FindProgressChanged -= ServiceFound;
						((IDisposable)m_serviceFinder).Dispose();
					}
				}

				m_disposed = true;
			}
		}

		private static FindCriteria BuildOnvifFindCriteria()
		{
			var qName = new XmlQualifiedName(OnvifDefines.NvtType, OnvifDefines.RemoteDiscovery);

			// create a criteria object limited to network video transmitters
			var criteria = new FindCriteria();
			criteria.ContractTypeNames.Add(qName);

			return criteria;
		}

		/// <summary>
		/// Only the first call builds the client. Later calls reuse it, so a different timeout or
		/// ip has no effect; each call's command becomes the pending one that CancelProbe cancels.
		/// </summary>
		public void SendProbe(DiscoveryCommand command, double timeoutsSeconds, string ip)
		{
			if (m_serviceFinder == null)
			{
				var probeEndpoint = new UdpDiscoveryEndpoint(DiscoveryVersion.WSDiscoveryApril2005);

				//if ip is specified used specific channel for sending multicast packages 
				if (!string.IsNullOrEmpty(ip))
				{
					// 3702 is the WS-Discovery port. The given ip replaces the default multicast
					// group.
					probeEndpoint.MulticastAddress = new Uri($"soap.udp://{ip}:3702/");
				}

				//adjust TTL if transport is of CustomBinding type
				if (probeEndpoint.Binding is CustomBinding customBinding)
				{
					// 255 is the largest time-to-live the 8-bit field allows, so probes can pass
					// more router hops.
					var udpBinding = customBinding.Elements.Find<TransportBindingElement>() as UdpTransportBindingElement;
					if (udpBinding != null)
						udpBinding.TimeToLive = 255;
				}
						
				probeEndpoint.Behaviors.Add(new DiscoveryEndpointBehavior());
				// Devices may delay their reply by up to this long, 20 seconds by default.
				probeEndpoint.MaxResponseDelay = TimeSpan.FromSeconds(timeoutsSeconds);

				m_serviceFinder = new DiscoveryClient(probeEndpoint);
			}

			m_pendingDiscoveryCommand = command;

			// Earlier results are cleared so a device already seen is reported again on this
			// probe.
			m_discoveredEndpoints.Clear();
			// Handlers added here are removed only in FindCompleted or Dispose. Send the next
			// probe only after ProbeCompleted, or they are attached twice.
			m_serviceFinder.FindProgressChanged += ServiceFound;
			m_serviceFinder.FindCompleted += FindCompleted;

			// command is passed as user state and returns in e.UserState, which supplies the
			// credentials.
			m_serviceFinder.FindAsync(BuildOnvifFindCriteria(), command);
		}

		public void SendProbe(DiscoveryCommand command, string ip)
		{
			SendProbe(command, ProbeTimeout, ip);
		}

		public void CancelProbe()
		{
			try
			{
				// Cancels only while a probe is pending. Any error during cancel is ignored.
				if (m_pendingDiscoveryCommand != null)
				{
					m_serviceFinder.CancelAsync(m_pendingDiscoveryCommand);
					m_pendingDiscoveryCommand = null;
				}
			}
			catch
			{
				//ignore
			}
		}

		/// <summary>
		/// Unhooks both handlers first, so the next SendProbe starts with exactly one subscription.
		/// </summary>
		private void FindCompleted(object sender, FindCompletedEventArgs e)
		{
			if (m_disposed)
				return;

			try
			{
				m_serviceFinder.FindCompleted -= FindCompleted;
				m_serviceFinder.FindProgressChanged -= ServiceFound;
				m_pendingDiscoveryCommand = null;

				InvokeProbeCompleted();
			}
			catch (Exception)
			{
			}
		}

		private void ServiceFound(object sender, FindProgressChangedEventArgs e)
		{
			if (m_disposed)
				return;

			try
			{
				//it happened that e.EndpointDiscoveryMetadata was null (might due to timeout) 
				try
				{
					//check for duplicates - they can happen
					m_discoveredEndpoints.Add(e.EndpointDiscoveryMetadata, e.EndpointDiscoveryMetadata);
				}
				catch (ArgumentException)
				{
					//e.EndpointDiscoveryMetadata is null or null reference
					return;
				}

				// Reaching here means the address is new for this probe. Null metadata or a
				// repeated address makes Add throw, which returns above, so each address is
				// reported once.
				var serviceFoundEvent = new OnDiscoveryEvent
				{
					DiscoveryEventType = DiscoveryEventType.UnitDiscovered
				};

				Collection<Uri> scopes = e.EndpointDiscoveryMetadata.Scopes;
				// Only IPv4 listen URIs are kept. Null and IPv6 entries are dropped.
				var validUris = e.EndpointDiscoveryMetadata.ListenUris.Where(address =>
					address != null && address.HostNameType == UriHostNameType.IPv4);

				var availableSubnets = new List<Tuple<IPAddress, IPAddress>>();

				// Local subnets are read again for every response, so interface changes during a
				// probe are seen.
				foreach (var network in NetworkInterface.GetAllNetworkInterfaces())
				{
					availableSubnets.AddRange(GetValidSubnets(network));
				}

				//If multiple IPs are returned their might be multiple subnets, and we want to filter out others except the proper one
				var ipForDevice = validUris.Where(returnedUri => availableSubnets.Any(
					subnet => IsHostInSubnet(returnedUri.Host, subnet.Item1, subnet.Item2)));

				//Check if device responded from a proper subnet, otherwise fall back to default 
				var uri = ipForDevice.Any() ?
					ipForDevice.FirstOrDefault() : validUris.FirstOrDefault();

				
				// Prefers the first URI in a local subnet, otherwise the first IPv4 URI. With no
				// IPv4 URI, the device is not reported.
				if (uri != null)
				{
					//generate fallback GUID because camera Guid is not possible to determine
					var camGuid = new Guid("00000000-0000-0000" + Guid.NewGuid().ToString().Substring(18));
					// The first 18 characters of a new GUID become zeros. For example,
					// 12345678-9abc-def0-1122-334455667788 becomes
					// 00000000-0000-0000-1122-334455667788.
					serviceFoundEvent.EntityGuid = camGuid;

					//add Unit Guid
					serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_SerialNo, "Unknown");
					// These defaults are written first so that scopes applied below can overwrite
					// serial, description and manufacturer.
					serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_Description, "Unknown ONVIF unit - " + uri.Host);
					serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_Manufacturer, "ONVIF");
					// For example, an address of urn:uuid:abc has the path uuid:abc, which gives
					// abc.
					serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_Guid, e.EndpointDiscoveryMetadata.Address.Uri.AbsolutePath.Replace("uuid:", string.Empty));
					serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_IPAddr, uri.Host);
					serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_Port, uri.Port.ToString());
					// Format "B" wraps the GUID in braces.
					serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_UnitId, camGuid.ToString("B"));
					
					//add credentials as well
					var cmdParams = e.UserState as DiscoveryCommand;
					// UserState must be the DiscoveryCommand given to SendProbe, holding both
					// login parameters. Otherwise the exception drops this device without notice.
					serviceFoundEvent.Params.Add(cmdParams.Params[ParameterType.PT_LoginName]);
					serviceFoundEvent.Params.Add(cmdParams.Params[ParameterType.PT_LoginPwd]);

					UpdateParamsFromScopes(scopes, serviceFoundEvent);

					InvokeDeviceFound(serviceFoundEvent);
				}
			}
			catch (Exception)
			{
				//just swallow, next one please..
			}
		}

		/// <summary>
		/// Handy method which retrieves correct subnets
		/// </summary>
		/// <param name="network"></param>
		/// <returns></returns>
		private static IEnumerable<Tuple<IPAddress,IPAddress>> GetValidSubnets(NetworkInterface network)
		{
			var subnets = new List<Tuple<IPAddress, IPAddress>>();

			// Interfaces that are not up, or that have no IPv4 properties, contribute no subnets.
			if (network == null) return subnets;
			if (network.OperationalStatus != OperationalStatus.Up) return subnets;

			//Tries to find interface that supports IPv4, since if it is an IPv6 interface GetIPv4Properties will throw NetworkInformationException
			try
			{
				if (network.GetIPProperties().GetIPv4Properties() == null) return subnets;
			}
			catch (NetworkInformationException)
			{
				return subnets;
			}

			var properties = network.GetIPProperties();
			if (properties == null) return subnets;

			foreach (var unicastAddress in properties.UnicastAddresses)
			{
				if (unicastAddress == null) continue;

				var mask = unicastAddress.IPv4Mask;
				var local = unicastAddress.Address;

				// Only IPv4 addresses that have a mask add a subnet.
				if (mask != null && local != null && local.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					var subnet = GetSubnet(local, mask);
					if(subnet != null)
						subnets.Add(new Tuple<IPAddress, IPAddress>(subnet, mask));
				}
			}

			return subnets;
		}
		
		private static IPAddress GetSubnet(IPAddress address, IPAddress mask)
		{
			byte[] addressBytes = address.GetAddressBytes();
			byte[] maskBytes = mask.GetAddressBytes();

			if (addressBytes.Length != maskBytes.Length)
				return null;

			var subnet = new byte[addressBytes.Length];
			for (int i = 0; i < addressBytes.Length; i++)
				subnet[i] = (byte)(addressBytes[i] & maskBytes[i]);

			return new IPAddress(subnet);
		}

		/// <summary>
		/// Checks whether the target client can be reached in the subnet.
		/// This makes it so that any IP packages aren't sent where they are not needed anyway (e.g. Other subnets), 
		/// and that other subnets will discover the device.
		/// </summary>
		/// <param name="host">Host</param>
		/// <param name="subnet">Subnet</param>
		/// <param name="mask">Mask</param>
		/// <returns></returns>
		private static bool IsHostInSubnet(string host, IPAddress subnet, IPAddress mask)
		{
			IPAddress hostIP = null;
			if (!IPAddress.TryParse(host, out hostIP))
				return false;

			var isIPInSameSubnet = true;

			byte[] ipAdressBytes = hostIP.GetAddressBytes();
			byte[] subnetAdressBytes = subnet.GetAddressBytes();
			byte[] maskBytes = mask.GetAddressBytes();

			if (ipAdressBytes.Length != maskBytes.Length || ipAdressBytes.Length != subnetAdressBytes.Length)
				return false;

			// Compare the bits. Every bit has to be the same.
			for (var i = 0; i < ipAdressBytes.Length; i++)
				isIPInSameSubnet &= (ipAdressBytes[i] & maskBytes[i]) == (subnetAdressBytes[i] & maskBytes[i]);

			return isIPInSameSubnet;
		}

		/// <summary>
		/// Only scopes containing the ONVIF prefix are used, matched case-insensitively. Location,
		/// audio_encoder and video_analytics set nothing.
		/// </summary>
		private static void UpdateParamsFromScopes(IEnumerable<Uri> scopes, OnDiscoveryEvent serviceFoundEvent)
		{
			foreach (Uri uri in scopes)
			{
				//check if scope is type of Onvif
				int idx = uri.ToString().IndexOf(ScopeOnvif, StringComparison.InvariantCultureIgnoreCase);
				if (idx >= 0)
				{
					string scopeUpdateVal = ExtractScopeValue(uri.ToString(), ScopeOnvif, idx);

					//Hardware scope Type
					if (scopeUpdateVal.StartsWith(ScopeHardware, StringComparison.InvariantCultureIgnoreCase))
					{
						string param = ExtractScopeValue(scopeUpdateVal, ScopeHardware, substringOffset: 0);
						serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_SerialNo, param);
						continue;
					}
					
					//Location scope Type
					if (scopeUpdateVal.StartsWith(ScopeLocation, StringComparison.InvariantCultureIgnoreCase))
					{
						continue;
					}

					//Name scope Type
					if (scopeUpdateVal.StartsWith(ScopeName, StringComparison.InvariantCultureIgnoreCase))
					{
						string param = ExtractScopeValue(scopeUpdateVal, ScopeName, substringOffset: 0);
						serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_Description, param);
						continue;
					}

					//Type Scope Type
					if (scopeUpdateVal.StartsWith(ScopeType, StringComparison.InvariantCultureIgnoreCase))
					{
						// video_encoder sets the class only when none is set yet, while ptz always
						// overwrites. So a ptz scope wins whatever order the scopes arrive in.
						if (scopeUpdateVal.EndsWith(ScopeTypeVideoEncoder, StringComparison.InvariantCultureIgnoreCase))
						{
							//be aware that Type scopes can be repeated multiple times and we have to prevent overwriting of the closeness 
							if (!serviceFoundEvent.Params.Contains(ParameterType.PT_ExtensionUnitClass))
								serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_ExtensionUnitClass, ExtensionUnitClass.ONVIF.ToString());
						}
						else if (scopeUpdateVal.EndsWith(ScopeTypePtz, StringComparison.InvariantCultureIgnoreCase))
						{
							serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_ExtensionUnitClass, ExtensionUnitClass.ONVIF_PTZ.ToString());
						}

						continue;
					}

					//Manufacturer scope Type
					if (scopeUpdateVal.StartsWith(ScopeManufacturer, StringComparison.InvariantCultureIgnoreCase))
					{
						string param = ExtractScopeValue(scopeUpdateVal, ScopeManufacturer, substringOffset: 0);
						serviceFoundEvent.Params.UpdateOrAdd(ParameterType.PT_Manufacturer, param);
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Expects scopeToExclude to start at substringOffset. Example: ("/hardware/X1",
		/// "/hardware/", 0) gives X1.
		/// </summary>
		private static string ExtractScopeValue(string scopeWithValue, string scopeToExclude, int substringOffset = 0)
		{
			int excludeLen = scopeToExclude.Length;
			int subLen = scopeWithValue.Length - excludeLen;
			return scopeWithValue.Substring(substringOffset + excludeLen, subLen);
		}
	}
}
