using Lantedor.Archiver.Common;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;

namespace Lantedor.VideoSurveillance.Module.UnitEnrollment
{
	/// <summary>
	/// Represents status of a Video Unit that is attempting to be added to the system.
	/// </summary>
	public sealed class VideoUnitAddStatus : UnitAddStatus
	{
		public VideoUnitAddStatus(IDatastoreProxy proxy) : base(proxy)
		{
		}

		/// <summary>
		/// Units count as equal only when both IDs are set and of the same kind (both video-unit
		/// IDs or both not) and match; otherwise both addresses must be non-empty, equal by ordinal
		/// comparison, and on the same port.
		/// </summary>
		public override bool Equals( IUnitAddStatus other )
		{
			if ( other == null )
			{
				return false;
			}

			bool bothAssigned = false;
			if ( base.UnitId != Guid.Empty && other.UnitId != Guid.Empty )
			{
				bool bothVideoUnit = GuidUtilities.IsVideoUnitGuid( base.UnitId ) && GuidUtilities.IsVideoUnitGuid( other.UnitId );
				// A video-unit ID and a non-video ID are never compared directly; such a pair
				// falls back to address and port.
				bool noneVideoUnit = !GuidUtilities.IsVideoUnitGuid( base.UnitId ) && !GuidUtilities.IsVideoUnitGuid( other.UnitId );
				bothAssigned = bothVideoUnit || noneVideoUnit;
			}

			// When both units have IDs (historical), it is the sole mean of comparaison.
			if ( bothAssigned )
			{
				return base.UnitId == other.UnitId;
			}

			// When we don't have identifiers, we compare address + port (the more secure).
			return !string.IsNullOrEmpty( base.UnitAddress ) && !string.IsNullOrEmpty( other.UnitAddress )
				   && base.UnitAddress.Equals( other.UnitAddress ) && base.UnitPort == other.UnitPort;
		}
	}
}
