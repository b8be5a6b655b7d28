using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification;
using System.Collections.Generic;

namespace Lantedor.AccessControl.AccessManager.RoleEntity
{
	/// <summary>The configuration the role entity holds in its specific XML.</summary>
	public sealed class RoleConfiguration
	{
		private RoleConfiguration(IReadOnlyList<SupportedExtensionInfo> supportedExtensions)
		{
			SupportedExtensions = supportedExtensions;
		}

		/// <summary>The unit extensions the role supports; none when the role's XML has none or cannot be read.</summary>
		public IReadOnlyList<SupportedExtensionInfo> SupportedExtensions { get; }

		public static RoleConfiguration FromBoRole(IDatastoreProxy proxy, IBORole role)
		{
			var xml = role == null ? null : XmlAccessManager.Deserialize(role.SpecificXml);
			return new RoleConfiguration((IReadOnlyList<SupportedExtensionInfo>)xml?.SupportedExtensions ?? new List<SupportedExtensionInfo>());
		}
	}
}
