using Lantedor.Configuration;

namespace Lantedor.AccessControl.AccessManager.Config
{
	/// <summary>
	/// Configuration container for the access event history (read by the role's activity logger
	/// configuration; its settings are those the activity logger reads).
	/// </summary>
	[ConfigurationClass(DefaultName = "eventHistory")]
	public class AccessControlEventHistoryConfig
	{
	}
}
