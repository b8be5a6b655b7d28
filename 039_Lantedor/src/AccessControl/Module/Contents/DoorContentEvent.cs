using System;
using System.Windows;
using Lantedor.Epsilon.ModuleAccessControl.Contents;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Platform.Interfaces.Tiles;

namespace Lantedor.AccessControl.Module.Contents
{
	/// <summary>
	/// Event content for a door
	/// </summary>
	public class DoorContentEvent : DoorContent, IEventContent, ISourceContent
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="doorGuid">door guid</param>
		/// <param name="fields">fields</param>
		internal DoorContentEvent(Guid doorGuid, FieldsCollection fields) : base(fields)
		{
			// Door identifies the door this event belongs to, while Key returns EntityGuid; the
			// two are separate values here.
			Door = doorGuid;
			Fields = fields;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected DoorContentEvent()
		{

		}

		/// <summary>
		/// See <see cref="T:Lantedor.Synergis.Common.Interfaces.Tiles.ISourceContent" />
		/// </summary>
		public Guid Source { get; set; }

		/// <summary>
		/// See <see cref="T:Lantedor.Synergis.Common.Interfaces.Tiles.ISourceContent" />
		/// </summary>
		public IEntityContentGroup SourceContent { get; set; }

		/// <summary>
		/// See <see cref="T:Lantedor.Synergis.Common.Interfaces.Tiles.ISourceContent" />
		/// </summary>
		public event EventHandler SourceContentChanged;

		/// <summary>
		/// Raises the <see cref="E:Lantedor.Synergis.Common.Interfaces.Tiles.ISourceContent.SourceContentChanged" /> event.
		/// </summary>
		protected virtual void OnSourceContentChanged()
		{
			// Copying the delegate first means a handler removed on another thread between the
			// check and the call cannot cause a null invocation.
			var sourceContentChanged = SourceContentChanged;
			if (sourceContentChanged != null)
			{
				sourceContentChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the EntityName.
		/// </summary>
		/// <value>
		/// The EntityName.
		/// </value>
		public string EntityName { get; set; }

		/// <summary>
		/// Returns event fields
		/// </summary>
		public FieldsCollection Fields { get; set; }

		/// <summary>
		/// Gets the content key (entity group content link to this entity content).
		/// </summary>
		/// <value>
		/// The content key.
		/// </value>
		public object Key { get { return EntityGuid; } }

		/// <summary>
		/// Event time
		/// </summary>
		public DateTime Time { get; set; }

		/// <summary>
		/// Event type
		/// </summary>
		public EventType Type { get; set; }

		/// <summary>
		/// Event sub type
		/// </summary>
		public int SubType { get; set; }

		/// <summary>
		/// Indicates whether the event should be deleted from the model, and the content refreshed with data from the events table.
		/// </summary>
		/// <param name="eventUpdateData">The event update data.</param>
		public bool ShouldUpdateOnInvalidate(EventUpdateData eventUpdateData)
		{
			// Always true: any invalidation causes the event to be dropped from the model and
			// reloaded from the events table, whatever the update data holds.
			return true;
		}
	}

	/// <summary>
	/// Custom event content for a door
	/// </summary>
	public class DoorContentCustomEvent : DoorContentEvent, ICustomEventContent
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="doorGuid">door guid</param>
		/// <param name="fields">fields</param>
		internal DoorContentCustomEvent(Guid doorGuid, FieldsCollection fields) : base(doorGuid, fields)
		{ }


		/// <summary>
		/// The custom event type
		/// </summary>
		public int CustomEventId { get { return (int)Fields["CustomEventID"]; } }

	}
}
