using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Workspace.Pages;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
	/// <summary>
	/// The user task extension is merged with the extension of the page attribute.
	/// </summary>
	public class UserTaskExtension : TaskExtension
	{
		#region Fields
		private readonly Common.Interfaces.Tasks.ITaskDescriptor m_descriptor;
		#endregion
		#region Properties

		/// <summary>
		/// Gets a value indicating whether this instance can execute.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance can execute; otherwise, <c>false</c>.
		/// </value>
		public override bool CanExecute
		{
			get
			{
				if (Workspace == null || !Workspace.IsInitialized)
					return false;

				// The cast result is used without a null check, so Workspace must also implement
				// the Epsilon IWorkspace or this getter throws.
				var workspace = Workspace as Epsilon.Common.Interfaces.Workspace.IWorkspace;
				// Visitor applications may run tasks only with the ChangeWorkspace privilege;
				// every other application type is allowed.
				var allowExectueForVisitor = workspace.ApplicationType != Common.Enumerations.ApplicationType.Visitor ||
												   workspace.Privileges.HasPrivilege(Common.Enumerations.Privilege.ChangeWorkspace);

				// The visitor restriction applies only while connected; a disconnected visitor
				// falls through to the page service check.
				if (Workspace.IsConnected && !allowExectueForVisitor)
					return false;

				var pageService = Workspace.Services.Get<Common.Interfaces.Services.IPageService>();
				if (pageService == null)
					return false;

				// The page service has the final say, so a task passes the checks above and can
				// still be refused here.
				return pageService.CanExecuteTask(Id);
			}
		}

		/// <summary>
		/// Gets the default name.
		/// </summary>
		/// <value>
		/// The default name.
		/// </value>
		public override string DefaultTaskName
		{
			get { return null; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is valid.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
		/// </value>
		public override bool IsValid
		{
			// A task is valid only when it can execute now and is visible, so a disconnected or
			// uninitialized workspace makes it invalid.
			get { return CanExecute && IsVisible; }
		}

		/// <summary>
		/// Gets the subTask extensions.
		/// </summary>
		/// <value>
		/// The subTask extensions.
		/// </value>
		public override IList<SubTaskExtension> SubTaskExtensions
		{
			get
			{
				// A new list is built on every read, so callers may modify it without affecting
				// the descriptor.
				var subTaskList = new List<SubTaskExtension>();
				if (m_descriptor.ConfigurationPageAttribute != null)
				{
					// Without a configuration page attribute the task has no sub-tasks and the
					// list stays empty.
					foreach (var subTaskGlobalId in m_descriptor.ConfigurationPageAttribute.GetAvailableSubTasks())
					{
						subTaskList.Add(new SubTaskExtension(subTaskGlobalId));
					}
				}
				return subTaskList;
			}
		}

		/// <summary>
		/// Gets the supported custom items.
		/// </summary>
		/// <value>
		/// The supported custom items.
		/// </value>		
		public override IList<string> SupportedCustomItemNames
		{
			get
			{
				var supportedCustomItems = new List<string>();
				if (m_descriptor.ConfigurationPageAttribute != null)
				{
					foreach (var item in m_descriptor.ConfigurationPageAttribute.SupportedCustomItems)
					{
						var enumerationAttribute = item.GetEnumerationAttribute();

						// Custom items without an enumeration attribute have no resource to
						// localize and are left out.
						if (enumerationAttribute != null)
						{
							supportedCustomItems.Add(TLanguage.GetString(enumerationAttribute.ResourceId));
						}
					}
				}
				return supportedCustomItems;
			}
		}

		/// <summary>
		/// Gets the task type.
		/// </summary>
		public override List<Guid> TaskTypes
		{
			get { return new List<Guid> { Id }; }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="UserTaskExtension" /> class.
		/// </summary>
		/// <param name="descriptor">The descriptor.</param>
		public UserTaskExtension(Common.Interfaces.Tasks.ITaskDescriptor descriptor)
		{
			// The descriptor is kept because sub-tasks and custom items are read from it on each
			// access, not copied here.
			m_descriptor = descriptor;
			Id = descriptor.Identifier;
			Category = descriptor.Category;
			Priority = descriptor.Order;
			Name = descriptor.Name;
			Description = descriptor.Description;
			Icon = descriptor.Thumbnail;
			Technology = descriptor.Technology;
			SupportedEntityNames = descriptor.SupportedEntityNames;
			SupportedRoleNames = descriptor.SupportedRoleNames;
		}
		#endregion
		#region Methods
		
		/// <summary>
		/// Executes the specified task, using the specified name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public override bool Execute(string name)
		{
			// Unlike CanExecute, this does not check for a null workspace or visitor privileges;
			// callers are expected to check CanExecute first.
			if (!Workspace.IsInitialized)
				return false;

			var pageService = Workspace.Services.Get<Common.Interfaces.Services.IPageService>();
			if (pageService != null)
			{
				// An empty parent GUID is passed, so the new page is created without a parent.
				var page = pageService.CreateTask(Id, Guid.Empty, name);
				return page != null;
			}

			return false;
		}
		/// <summary>
		/// Executes the specified task, using the specified name and the corresponding subTask.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="subTask">The sub task.</param>
		/// <returns></returns>
		public override bool Execute(string name, Epsilon.Common.Interfaces.Tasks.ISubTaskExtension subTask)
		{
			if (!Workspace.IsInitialized)
				return false;

			var pageService = Workspace.Services.Get<Common.Interfaces.Services.IPageService>();
			if (pageService != null)
			{
				var page = pageService.CreateTask(Id, Guid.Empty, name, subTask);
				return page != null;
			}

			return false;
		}
		#endregion
	}
}
