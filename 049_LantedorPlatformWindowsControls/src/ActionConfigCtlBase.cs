/*
 * Base WPF user control for editing an action's configuration. It keeps the action, its usage
 * flags, the workspace and the workspace's datastore proxy, and derived editors read these through
 * protected properties. The six-argument Initialize first records the source entity, the event
 * type and the persisted-hot flag, then hands off to the three-argument overload. That overload
 * must run before Proxy or Workspace can be used. Derived controls raise Modified through
 * OnModified, and UpdateAction does so itself only when wildcards are supported.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Actions;
using Action = Lantedor.Synergis.Routables.Actions.Action;
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
	public class ActionConfigCtlBase : UserControl, IActionConfigCtl, IDisposable
	{	
		public Action Action
		{
			get;
			set;
		}
	
		public virtual bool IsStateValid
		{
			get;
			set;
		}
	
		protected EntityType SourceEntityType
		{
			get;
			set;
		}
	
		protected EventTypeData SourceEventType
		{
			get;
			set;
		}
	
		/// <summary>
		/// True only when the action allows wildcards and Usage includes the Wildcard bit. For
		/// example, Usage = Immediate | Wildcard gives true, while Usage = Immediate alone gives
		/// false.
		/// </summary>
		protected bool SupportsWildcard
		{
			get
			{
				if (Action != null && Action.IsWildcardSupported)
				{
					return (Usage & ActionUsage.Wildcard) != ActionUsage.None;
				}
				return false;
			}
		}
	
		protected ActionUsage Usage
		{
			get;
			set;
		}
	
		/// <summary>
		/// Usage must equal Immediate exactly, so Immediate combined with any other flag gives
		/// false. A persisted hot action never counts as immediate.
		/// </summary>
		protected bool ImmediateActionExecution
		{
			get
			{
				if (Usage == ActionUsage.Immediate)
				{
					return !PersistedHotAction;
				}
				return false;
			}
		}
	
		protected bool PersistedHotAction
		{
			get;
			private set;
		}
	
		protected IDatastoreProxy Proxy
		{
			get;
			private set;
		}
	
		protected IWorkspace Workspace
		{
			get;
			private set;
		}
	
		public event EventHandler Modified;
	
		public virtual void Dispose()
		{
			// Only Action and Workspace are cleared here; Proxy and the source properties keep
			// their values.
			Action = null;
			Workspace = null;
		}
	
		protected void OnModified()
		{
			if (this.Modified != null)
			{
				this.Modified(this, EventArgs.Empty);
			}
		}
	
		public void Initialize(IWorkspace workspace, Action action, ActionUsage actionUsage, bool persistedHotAction, EntityType sourceEntityType, EventTypeData sourceEventType)
		{
			SourceEntityType = sourceEntityType;
			SourceEventType = sourceEventType;
			PersistedHotAction = persistedHotAction;
			Initialize(workspace, action, actionUsage);
		}
	
		public virtual void Initialize(IWorkspace workspace, Action action, ActionUsage actionUsage)
		{
			Guard.ArgumentNotNull(workspace, "workspace");
			Guard.ArgumentNotNull(action, "action");
			Action = action;
			Usage = actionUsage;
			Workspace = workspace;
			Proxy = workspace.Proxy;
		}
	
		public virtual void UpdateAction(Action action)
		{
			Guard.ArgumentNotNull(action, "action");
			Action = action;
			if (SupportsWildcard)
			{
				OnModified();
			}
		}
	
		public virtual void UpdateSource(EntityType sourceEntityType, EventTypeData sourceEventType)
		{
			SourceEntityType = sourceEntityType;
			SourceEventType = sourceEventType;
		}
	}
}
