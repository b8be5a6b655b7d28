using System.Collections.ObjectModel;
using System.Net.NetworkInformation;

namespace GarvoNo.Sdk
{
	internal sealed class NetworkHelper
	{
		/// <summary>
		/// Returns the first port at or above basePort with no active TCP connection, or -1 if none
		/// below 65535; listening-only ports are not checked.
		/// </summary>
		public static int GetTcpPort(int basePort)
		{
			var ports		= IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections();
			var portUsed	= new Collection<int>();

			//Make a list of used tcp ports
			foreach (var ipGlobalProperties in ports)
				portUsed.Add(ipGlobalProperties.LocalEndPoint.Port);

			//Fetch a valid tcp port
			for (var i = basePort; i < 0xffff; i++)
			{
				if (!portUsed.Contains(i))
					return i;
			}

			return -1;
		}
	}
}
