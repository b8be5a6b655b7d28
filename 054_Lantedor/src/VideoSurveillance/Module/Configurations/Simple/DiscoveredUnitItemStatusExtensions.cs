namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
{
	/// <summary>
	/// Provides helper extension methods for the <see cref="DiscoveredUnitItemStatus"/> enum.
	/// </summary>
	public static class DiscoveredUnitItemStatusExtensions
	{
		/// <summary>
		/// Determines whether the unit is added.
		/// </summary>
		/// <param name="status">The status.</param>
		/// <returns>
		/// true if the unit is added; otherwise, false.
		/// </returns>
		public static bool IsAdded(this DiscoveredUnitItemStatus status)
		{
			// AlreadyAdded counts as added: the unit is already in the Directory.
			return status == DiscoveredUnitItemStatus.Added || status == DiscoveredUnitItemStatus.AlreadyAdded;
		}

		/// <summary>
		/// Determines whether the device is in a state that cannot change without external help (adding it, confirming credentials).
		/// </summary>
		/// <param name="status">The status.</param>
		/// <returns>
		/// true if unit's status is final; otherwise, false.
		/// </returns>
		public static bool IsFinished(this DiscoveredUnitItemStatus status)
		{
			// This is true for Added, AlreadyAdded, Error, InvalidCredentials and LicenseError.
			return status.IsAdded() || status.IsInError();
		}

		/// <summary>
		/// Determines whether the device is in an error state.
		/// </summary>
		/// <param name="status">The status.</param>
		/// <returns>
		/// true if the unit has an error status; otherwise, false.
		/// </returns>
		public static bool IsInError(this DiscoveredUnitItemStatus status)
		{
			return
				status == DiscoveredUnitItemStatus.Error
				|| status == DiscoveredUnitItemStatus.InvalidCredentials
				|| status == DiscoveredUnitItemStatus.LicenseError;
		}

		/// <summary>
		/// Determines whether a unit can be added to Security Center.
		/// </summary>
		/// <param name="status">The status.</param>
		/// <returns>
		/// true if the unit can be added; otherwise, false.
		/// </returns>
		public static bool CanBeAdded(this DiscoveredUnitItemStatus status)
		{
			// Error is included so that a failed unit can be retried. Manual is not included, even
			// though the page offers Add only for Manual rows.
			return status == DiscoveredUnitItemStatus.New || status == DiscoveredUnitItemStatus.Error;
		}

		/// <summary>
		/// Determines whether a unit can be ignored.
		/// </summary>
		/// <param name="status">The status.</param>
		/// <returns>
		/// true if the unit can be ignored; otherwise, false.
		/// </returns>
		public static bool CanBeIgnored(this DiscoveredUnitItemStatus status)
		{
			// LicenseError is left out here, although it counts as an error above, and so is
			// AlreadyAdded.
			return status == DiscoveredUnitItemStatus.Error ||
				   status == DiscoveredUnitItemStatus.InvalidCredentials ||
				   status == DiscoveredUnitItemStatus.Manual ||
				   status == DiscoveredUnitItemStatus.New;
		}
	}
}
