/*
 * Group node in the logged-on users view; when it expands, it adds only the children found in the
 * view's logged-on set.
 */
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
	public class LoggedOnUserGroupsViewBrowserItem : BrowserItem
	{
		/// <summary>
		/// Prefixes the base identifier with a fixed string that differs from the one
		/// LoggedOnUsersViewBrowserItem uses.
		/// </summary>
		protected override string UniqueIdentifier => " 0001" + base.UniqueIdentifier;

		public LoggedOnUserGroupsViewBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
			: base(workspace, presenter, entity)
		{
			// The item starts with one placeholder child before any expansion has run.
			base.Children.Add(BrowserItem.Empty);
		}

		public override IEnumerator<IContinuation> ExpandAsync()
		{
			if (base.Presenter.Provider is EntityBrowserLoggedOnUsersView extractor)
			{
				// When the view is filtered, the logged-on check is skipped and the base expansion
				// alone decides the children.
				if (extractor.IsFiltered)
				{
					return base.ExpandAsync();
				}
				List<Guid> entitiesToAdd = base.Entity.Children;
				entitiesToAdd = extractor.FilterOutEntities(entitiesToAdd);
				foreach (Guid entityId in entitiesToAdd)
				{
					BrowserItem browserItem;
					// Children already present are skipped, so expanding again does not add
					// duplicates.
					if (!TryGetChild(entityId, out browserItem))
					{
						IBOEntity entity = base.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
						if (entity != null)
						{
							BrowserItem child = base.Presenter.Provider.CreateBrowserItem(entity);
							AddChild(child);
						}
					}
				}
			}
			return base.ExpandAsync();
		}
	}
}
