using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
	/// <summary>
	/// Helper class for user tasks
	/// </summary>
	public class UserTaskHelper
	{
		#region Properties
		/// <summary>
		/// Gets the workspace.
		/// </summary>
		/// <value>The workspace.</value>
		public IWorkspace Workspace { get; private set; }
		/// <summary>
		/// Gets the proxy.
		/// </summary>
		/// <value>The proxy.</value>
		public IDatastoreProxy Proxy { get; private set; }
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="UserTaskHelper"/> class.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="workspace"/> is null.</exception>
		public UserTaskHelper(IWorkspace workspace)
		{
			Guard.ArgumentNotNull(workspace, "workspace");

			Workspace = workspace;
			Proxy = Workspace.Proxy;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Gets the task associated to the specified task's GUID.
		/// </summary>
		/// <param name="taskGuid">The task GUID.</param>
		/// <returns>The task associated to the specified task's GUID.</returns>
		public IUserTask GetTask(Guid taskGuid)
		{
			return GetTask(taskGuid, Proxy.CurrentUserGuid);
		}

		/// <summary>
		/// Gets the task associated to the specified task's GUID.
		/// </summary>
		/// <param name="taskGuid">The task GUID.</param>
		/// <param name="userGuid">The user GUID.</param>
		/// <returns>The task associated to the specified task's GUID.</returns>
		public IUserTask GetTask(Guid taskGuid, Guid userGuid)
		{
			// An empty GUID never matches a task, so it returns null without querying the
			// datastore.
			if (taskGuid == Guid.Empty)
				return null;

			if (!Proxy.IsLoggedOn)
				return null;

			IUserTask task = null;
			// Public tasks are datastore entities; a GUID that is not an entity is looked up among
			// the user's private tasks stored in the layout XML.
			if (Proxy.EntityManager.EntityExist(taskGuid))
			{
				task = Proxy.EntityManager.GetEntity<IBOUserTask>(taskGuid);
			}
			else
			{
				var user = Proxy.EntityManager.GetEntity<IBOUser>(userGuid);
				if (user != null)
				{
					// Private tasks live inside the user's serialized layouts, so every lookup
					// deserializes the whole XML.
					var layouts = UserLayouts.Deserialize(user.XmlLayouts);
					task = layouts.PrivateTasks.Find(obj => obj.Guid == taskGuid);
				}
			}
			return task;
		}

		/// <summary>
		/// Removes the task associated to the specified task's GUID.
		/// </summary>
		/// <param name="taskGuid">The task GUID.</param>
		/// <returns><b>True</b> on success; otherwise, <b>false</b>.</returns>
		public bool DeleteTask(Guid taskGuid)
		{
			// Unlike GetTask, an empty GUID is not rejected here; it simply matches nothing.
			if (!Proxy.IsLoggedOn)
				return false;

			var returnValue = false;
			if (Proxy.EntityManager.EntityExist(taskGuid))
			{
				returnValue = Proxy.EntityManager.RemoveEntity(taskGuid);
			}
			else
			{
				var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
				int index = layouts.PrivateTasks.FindIndex(obj => obj.Guid == taskGuid);
				if (index >= 0)
				{
					layouts.PrivateTasks.RemoveAt(index);
					// The layouts are re-serialized and assigned back because editing the
					// deserialized copy alone does not change the user's stored XML.
					Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
					returnValue = true;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Gets the user task scope.
		/// </summary>
		/// <param name="userTask">The user task.</param>
		/// <param name="user">The user.</param>
		/// <returns></returns>
		public UserTaskScope GetScope(Guid userTask, Guid user)
		{
			var returnValue = UserTaskScope.None;

			if (userTask != Guid.Empty)
			{
				// Any existing entity counts as public; the private layouts and home service
				// groups are checked only when no entity exists.
				if (Proxy.EntityManager.EntityExist(userTask))
				{
					returnValue = UserTaskScope.Public;
				}
				else
				{
					var userObj = Proxy.EntityManager.GetEntity<IBOUser>(user);
					if (userObj != null)
					{
						var homeService = Workspace.Services.Get<IHomeService>();
						if (homeService != null)
						{
							var layouts = UserLayouts.Deserialize(userObj.XmlLayouts);

							// Private layout tasks and the home service's private group both give
							// Personal; the private group is checked before the public one.
							if (layouts.PrivateTasks.Exists(obj => obj.Guid == userTask))
							{
								returnValue = UserTaskScope.Personal;
							}
							else if (homeService.PrivateTaskGroup.Exists(obj => obj.Guid == userTask))
							{
								returnValue = UserTaskScope.Personal;
							}
							else if (homeService.PublicTaskGroup.Exists(obj => obj.Guid == userTask))
							{
								returnValue = UserTaskScope.Public;
							}
						}
					}
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Gets the user task scope.
		/// </summary>
		/// <param name="userTask">The user task.</param>
		/// <returns></returns>
		public UserTaskScope GetScope(Guid userTask)
		{
			return GetScope(userTask, Proxy.CurrentUserGuid);
		}

		/// <summary>
		/// Renames the task associated to the specified task's GUID.
		/// </summary>
		/// <param name="taskGuid">The task GUID.</param>
		/// <param name="name">The new name of the task.</param>
		/// <returns><b>True</b> on success; otherwise, <b>false</b>.</returns>
		public bool RenameTask(Guid taskGuid, string name)
		{
			// Empty names are rejected so a task is never renamed to a blank string.
			if (taskGuid == Guid.Empty || string.IsNullOrEmpty(name))
				return false;

			if (!Proxy.IsLoggedOn)
				return false;

			var returnValue = false;
			if (Proxy.EntityManager.EntityExist(taskGuid))
			{
				var task = Proxy.EntityManager.GetEntity<IBOUserTask>(taskGuid);
				if (task != null)
				{
					task.Name = name;
					returnValue = true;
				}
			}
			else
			{
				var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
				var task = layouts.PrivateTasks.Find(obj => obj.Guid == taskGuid);
				if (task != null)
				{
					task.Name = name;
					Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
					returnValue = true;
				}
			}

			if (returnValue)
			{
				// Only rename commits with SafeUpdateDS; delete, create and save leave committing
				// to the caller.
				returnValue = Proxy.EntityManager.SafeUpdateDS();
			}

			return returnValue;
		}

		/// <summary>
		/// Gets all public tasks in the system.
		/// </summary>
		/// <returns></returns>
		public List<Guid> GetPublicTasks()
		{
			var query = new EntityTypeQuery();
			query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.Task));

			var entityQueryResult = Proxy.EntityManager.ExecuteEntityQuery(query);

			var tasksList = entityQueryResult.Results;

			//We don't want the default tasks be included in the result
			for (var i = tasksList.Count - 1; i >= 0; i--)
			{
				// Default system tasks are dropped so only user-created public tasks are returned.
				if (tasksList[i].IsDefaultSystemGuid())
					tasksList.RemoveAt(i);
			}

			return tasksList;
		}


		/// <summary>
		/// Creates the user task associated to the specified set of parameters.
		/// </summary>
		/// <param name="name">The name of the task.</param>
		/// <param name="type">The type of the task.</param>
		/// <param name="subType">The user task subtype.</param>
		/// <param name="context">The seriliazed context of the task.</param>
		/// <param name="partition">The parent partition of the task.</param>
		/// <param name="isPrivate">If true, the task is private; otherwise, false.</param>
		/// <returns>The new user task.</returns>
		public IUserTask CreateTask(string name, Guid type, Guid subType, string context, Guid partition, bool isPrivate)
		{
			if (!Proxy.IsLoggedOn)
				return null;

			IUserTask newUserTask = null;
			if (!isPrivate)
			{
				// A public task needs an existing partition; if it does not exist, null is
				// returned and nothing is created.
				var partitionEntity = Proxy.EntityManager.GetEntity<IBOPartition>(partition);
				if (partitionEntity != null)
				{
					newUserTask = Proxy.EntityManager.CreateEntity<IBOUserTask>(EntityType.Task);
					if (newUserTask != null)
					{
						newUserTask.Name = name;
						newUserTask.TaskType = type;
						newUserTask.TaskSubType = subType;
						newUserTask.Context = context;
						// The task is attached to the partition so it appears under that
						// partition.
						partitionEntity.AddChild(newUserTask.Guid);
					}
					// The chosen partition is remembered even if entity creation returned null.
					Proxy.EntityManager.CurrentUser.LastSelectedPartition = partition;
				}
			}
			else
			{
				var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
				if (layouts != null)
				{
					newUserTask = UserTask.Create(name, type, subType, context);
					// The as cast yields null if UserTask.Create returns another IUserTask type,
					// and that null would be stored in the list.
					layouts.PrivateTasks.Add(newUserTask as UserTask);
					Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
				}
			}
			return newUserTask;
		}

		/// <summary>
		/// Creates the user task associated to the specified set of parameters.
		/// </summary>
		/// <param name="name">The name of the task.</param>
		/// <param name="type">The type of the task.</param>
		/// <param name="context">The seriliazed context of the task.</param>
		/// <param name="partition">The parent partition of the task.</param>
		/// <param name="isPrivate">If true, the task is private; otherwise, false.</param>
		/// <returns>The new user task.</returns>
		public IUserTask CreateTask(string name, Guid type, string context, Guid partition, bool isPrivate)
		{
			// Tasks created without a subtype get Guid.Empty as their subtype.
			return CreateTask(name, type, Guid.Empty, context, partition, isPrivate);
		}


		/// <summary>
		/// Saves the task associated to the specified task's GUID.
		/// </summary>
		/// <param name="taskGuid">The task GUID.</param>
		/// <param name="context">The new context to save.</param>
		/// <returns><b>True</b> on success; otherwise, <b>false</b>.</returns>
		public bool SaveTask(Guid taskGuid, string context)
		{
			// Unlike the other operations, this method does not check whether the user is logged
			// on.
			var returnValue = false;
			if (Proxy.EntityManager.EntityExist(taskGuid))
			{
				var task = Proxy.EntityManager.GetEntity<IBOUserTask>(taskGuid);
				if (task != null)
				{
					task.Context = context;
					returnValue = true;
				}
			}
			else
			{
				var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
				var task = layouts.PrivateTasks.Find(obj => obj.Guid == taskGuid);
				if (task != null)
				{
					task.Context = context;
					Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
					returnValue = true;
				}
			}
			return returnValue;
		}

		#endregion
	}
}
