using Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification;
using System.Collections.Generic;
using System.Net;

namespace Lantedor.AccessControl.AccessManager.Services
{
	/// <summary>
	/// What unit discovery runs with: the local address it binds to, the extensions (and their
	/// discovery ports) the role supports, and whether discovery also runs on a timer.
	/// </summary>
	public class DiscoveryConfiguration
	{
		public IPAddress LocalBindAddress { get; set; }

		public IEnumerable<SupportedExtensionInfo> SupportedExtensions { get; set; } = new List<SupportedExtensionInfo>();

		public bool EnableDiscoveryTimer { get; set; }
	}
}
