/*
 * Browser item for a user in the logged-on users view. Apart from BrowserItem, its only behaviour
 * is a fixed prefix on its UniqueIdentifier.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
	public class LoggedOnUsersViewBrowserItem : BrowserItem
	{
		protected override string UniqueIdentifier => " 0002" + base.UniqueIdentifier;

		public LoggedOnUsersViewBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
			: base(workspace, presenter, entity)
		{
		}
	}
}
