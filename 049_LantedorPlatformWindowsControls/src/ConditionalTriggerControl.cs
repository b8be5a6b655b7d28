/*
 * Base WPF user control for editing a conditional trigger kept as an XML string. Initialize stores
 * the workspace, its proxy and the XML, and derived controls raise Modified through OnModified.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Events;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
	public class ConditionalTriggerControl : UserControl, IConditionalTriggerControl, IDisposable
	{
		/// <summary>
		/// Always valid unless a derived control overrides it.
		/// </summary>
		public virtual bool IsStateValid => true;
	
		public string XmlConditionalTrigger
		{
			get;
			protected set;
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
			Workspace = null;
		}
	
		/// <summary>
		/// Does nothing here; derived controls can override it to react to a new source entity.
		/// </summary>
		public virtual void OnSourceEntityChanged(Guid sourceEntity)
		{
		}
	
		protected void OnModified()
		{
			if (this.Modified != null)
			{
				this.Modified(this, EventArgs.Empty);
			}
		}
	
		public virtual void Initialize(IWorkspace workspace, string xmlConditionalTrigger)
		{
			Guard.ArgumentNotNull(workspace, "workspace");
			Workspace = workspace;
			Proxy = workspace.Proxy;
			XmlConditionalTrigger = xmlConditionalTrigger;
		}
	}
}
