/*
 * Builds and parses gspot service addresses: GetControllerAddress formats a ServiceController
 * address, and GetServiceInfo reads such an address back through the shared compiled regex.
 */
using System;
using System.Text.RegularExpressions;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
	internal class TaldelioServerHelpers
	{
		/// <summary>
		/// IgnorePatternWhitespace makes the pattern's spaces and line breaks insignificant; a
		/// slash after the service name is required for a match.
		/// </summary>
		public static readonly Regex s_gspotAddressParser = new Regex(@"gspot:// 
                                                                       ((?<ip>.+):(?<port>\d+)  | (?<ip>[.+]):(?<port>\d+) )
                                                                       /(?<domain>\w+)/(?<serviceName>\w+)/",
		                                                              RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);


		public static string GetControllerAddress(string hostName, int portNumber, string domain)
		{
			return String.Format("gspot://{0}:{1}/{2}/ServiceController/", hostName, portNumber, domain);
		}

		/// <summary>
		/// Identify pieces of information contained in a GSpot address.
		/// </summary>
		/// <param name="serviceAddress">The service address.</param>
		/// <returns></returns>
		public static ServiceInfos GetServiceInfo(string serviceAddress)
		{
			Match match = s_gspotAddressParser.Match(serviceAddress);
			if (match.Success)
			{
				string ip = match.Groups["ip"].Value;
				int port = int.Parse(match.Groups["port"].Value);
				string domain = match.Groups["domain"].Value;
				string serviceName = match.Groups["serviceName"].Value;

				return new ServiceInfos(ip, port, domain, serviceName);
			}
			return null;
		}
	}
}
