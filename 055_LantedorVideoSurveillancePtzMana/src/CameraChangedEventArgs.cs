/*
 * Event argument types that carry a changed camera, encoder or user record, or the Guid of a
 * deleted entity, from the PTZ proxy to its subscribers. Each one is a data contract whose value
 * is set only by its constructor or by serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.VideoSurveillance.PtzManagement
{
	[DataContract]
	public class CameraChangedEventArgs : EventArgs
	{
		[DataMember]
		public ProxyBufferCamera Camera { get; private set; }

		public CameraChangedEventArgs(ProxyBufferCamera camera)
		{
			Camera = camera;
		}
	}

	[DataContract]
	public class EncoderChangedEventArgs : EventArgs
	{
		[DataMember]
		public ProxyBufferVideoEncoderDevice Encoder { get; private set; }

		public EncoderChangedEventArgs(ProxyBufferVideoEncoderDevice encoder)
		{
			Encoder = encoder;
		}
	}

	[DataContract]
	public class EntityDeletedEventArgs : EventArgs
	{
		/// <summary>
		/// A deletion carries only the identifier, and receivers match it against the Id of each
		/// cached record.
		/// </summary>
		[DataMember]
		public Guid Entity { get; private set; }

		public EntityDeletedEventArgs(Guid entity)
		{
			Entity = entity;
		}
	}

	[DataContract]
	public class UserChangedEventArgs : EventArgs
	{
		[DataMember]
		public ProxyBufferUser User { get; private set; }

		public UserChangedEventArgs(ProxyBufferUser user)
		{
			User = user;
		}
	}
}
