using Lantedor.Configuration;
using System;

namespace Lantedor.AccessControl.AccessManager.Config
{
	/// <summary>
	/// Configuration container for the cloud-hosted unit management (its gateway and tenant), read
	/// when the role composes its unit management.
	/// </summary>
	[ConfigurationClass(DefaultName = "acaas")]
	public class AccessControlAcaasConfig
	{
		/// <summary>Whether units are also managed through the cloud gateway.</summary>
		[ConfigurationProperty(Name = "enabled", DefaultValue = false, IsRequired = false)]
		public bool Enabled { get; set; }

		/// <summary>The thumbprint of the certificate presented to the gateway.</summary>
		[ConfigurationProperty(Name = "certificateThumbprint", DefaultValue = "", IsRequired = false)]
		public string CertificateThumbprint { get; set; }

		/// <summary>The gateway's base address.</summary>
		[ConfigurationProperty(Name = "gateway", DefaultValue = "", IsRequired = false)]
		public string Gateway { get; set; }

		/// <summary>How many offline events a unit keeps before they are reported.</summary>
		[ConfigurationProperty(Name = "offlineEventsThreshold", DefaultValue = 0, IsRequired = false)]
		public int OfflineEventsThreshold { get; set; }

		/// <summary>The tenant the units belong to.</summary>
		[ConfigurationProperty(Name = "tenantId", DefaultValue = "", IsRequired = false)]
		public string TenantId { get; set; }

		/// <summary>The delay between two polls of a unit.</summary>
		[ConfigurationProperty(Name = "unitPollingDelay", DefaultValue = "0:0:30", IsRequired = false)]
		public TimeSpan UnitPollingDelay { get; set; }
	}
}
