/*
 * Serializable user, camera and encoder records that ProxyBuffer fetches from the PTZ proxy,
 * caches and edits. Edited cameras are copied and sent back through UpdateCameras. Constructors
 * fill in defaults so that a record is usable even when the server leaves fields unset.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using System.Runtime.Serialization;

namespace Lantedor.VideoSurveillance.PtzManagement
{
    [DataContract]
	public class ProxyBufferUser
	{
		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public byte PtzPriority { get; set; }

		/// <summary>
		/// The different privileges of the user for specific camera
		/// Outer Dictionary: Key = Privilege, value = Set of entities and their associated value
		/// Inner Dictionary: Key = Set of cameras (all cameras := Guid.Empty) associated with the privilege. Value = State 
		/// </summary>
		public readonly Dictionary<Guid, Dictionary<Guid, bool>> Privileges = new Dictionary<Guid, Dictionary<Guid, bool>>();

		/// <summary>
		/// Keys are camera Guids or Guids of a camera's hierarchical parents.
		/// ProxyBuffer.GetUserPriority checks a direct camera key first, then any parent key, and
		/// falls back to PtzPriority.
		/// </summary>
		[DataMember]
		public Dictionary<Guid, byte> PtzPrioritiesOverride { get; set; }

		[DataMember]
		public bool IsAdministrator { get; set; }

		[DataMember]
		public string Name { get; set; }

		public ProxyBufferUser()
		{
			// 254 equals Constants.LowestPriority, the same value ProxyBuffer returns for a user
			// it cannot resolve.
			PtzPriority = 254;
			PtzPrioritiesOverride = new Dictionary<Guid, byte>();
		}
	}

	[DataContract]
	public class ProxyBufferCamera
	{
		[DataMember]
		public Guid EncoderId { get; set; }

		/// <summary>
		/// Compared against the user's PtzPrioritiesOverride keys when no override exists for the
		/// camera itself.
		/// </summary>
		[DataMember]
		public List<Guid> HierarchicalParents { get; set; }

		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public PtzIdleActionType IdleAction { get; set; }

		[DataMember]
		public int IdleActionNumber { get; set; }

		[DataMember]
		public TimeSpan IdleDelay { get; set; }

		[DataMember]
		public TimeSpan LockDelay { get; set; }

		[DataMember]
		public Guid LockingUserAppId { get; set; }

		[DataMember]
		public Guid LockingUserId { get; set; }

		[DataMember]
		public PtzLockState LockState { get; set; }

		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// DateTime.MinValue is also what ProxyBuffer.GetCameraTimeUp returns for an unknown
		/// camera.
		/// </summary>
		[DataMember]
		public DateTime PtzLockTimeUp { get; set; }

		/// <summary>
		/// The delay defaults are the same Constants that ProxyBuffer returns when the camera
		/// cannot be found.
		/// </summary>
		public ProxyBufferCamera()
		{
			LockState = PtzLockState.Inactive;
			PtzLockTimeUp = DateTime.MinValue;
			IdleDelay = Constants.DefaultCameraIdleDelay;
			LockDelay = Constants.DefaultCameraLockDelay;
            IdleAction = PtzIdleActionType.FollowSafetyPosition;
			HierarchicalParents = new List<Guid>();
		}

		/// <summary>
		/// Copy constructor used to snapshot an edited camera into ProxyBuffer's pending updates.
		/// HierarchicalParents is copied into a new list, so later changes to the cached camera's
		/// list do not reach the queued snapshot.
		/// </summary>
		public ProxyBufferCamera(ProxyBufferCamera other)
		{
			EncoderId = other.EncoderId;
			HierarchicalParents = new List<Guid>(other.HierarchicalParents);
			Id = other.Id;
			IdleAction = other.IdleAction;
			IdleActionNumber = other.IdleActionNumber;
			IdleDelay = other.IdleDelay;
			LockDelay = other.LockDelay;
			LockingUserAppId = other.LockingUserAppId;
			LockingUserId = other.LockingUserId;
			LockState = other.LockState;
			Name = other.Name;
			PtzLockTimeUp = other.PtzLockTimeUp;
		}
	}

	[DataContract]
	public class ProxyBufferVideoEncoderDevice
	{
		[DataMember]
		public Guid CameraId { get; set; }

		[DataMember]
		public Guid Id { get; set; }

		public ProxyBufferVideoEncoderDevice()
		{
			Id = Guid.Empty;
			CameraId = Guid.Empty;
		}
	}
}
