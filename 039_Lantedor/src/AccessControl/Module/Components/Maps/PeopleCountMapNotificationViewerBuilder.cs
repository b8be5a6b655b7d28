using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Plugins;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Workspace;
using System;

namespace Lantedor.AccessControl.Module.Components.Maps
{
    /// <summary>
    /// Builder of by map notification viewer that handle people count.
    /// </summary>
    public class PeopleCountMapNotificationViewerBuilder : MapNotificationViewerBuilder
    {
        /// <summary>
        /// Gets the builder name
        /// </summary>
        public override string Name => "People count notification viewer";

        /// <summary>
        /// Gets the priority for the builder when displaying based on entity in map.
        /// </summary>
        public override int Priority => 20;

		/// <summary>
		/// Gets the Guid that uniquely identifies this Notification
		/// </summary>
		public override Guid UniqueId
		{
			// The GUID is fixed so the same notification keeps the same identity across sessions;
			// changing it makes it a different notification.
			get { return new Guid("{055BF8DC-D04F-411B-B49C-71B0B383C6BB}"); }
		}

		/// <summary>
		/// Create the view map notification.
		/// </summary>
		/// <param name="mapObjectView"></param>
		/// <param name="mapHost"></param>
		/// <returns></returns>
		public override IMapNotificationView CreateView(IMapObjectView mapObjectView, IMapHost mapHost)
		{
			var notificationViewer = new PeopleCountMapNotificationViewer();
			notificationViewer.Initialize(Workspace, mapObjectView, mapHost);
			return notificationViewer;
		}

        /// <summary>
        /// Check if the support notification or not.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override bool IsSupported(Guid id)
        {
            // Without the people counting privilege nothing is supported, whether the id is a map
            // or an area.
            if (!Workspace.Privileges.HasPrivilege(Privilege.PeopleCounting))
            {
                return false;
            }

            // The id is first tried as a map; only when no map is found is it tried as an area.
            IBOMap map = Workspace.Proxy.EntityManager.GetEntity<IBOMap>(id);
            if (map != null)
            {
                // Finds areas linked to the map. Only the first result is checked, so a map linked
                // to several areas is judged by one of them.
                var query = new Sentinel.Common.DataSet.EntityQuery.AccessPointGroupPageQuery(EntityType.Area)
                {
                    Links = new System.Collections.Generic.List<Guid>
                    {
                        id
                    }
                };
                var result = Workspace.Proxy.EntityManager.ExecuteEntityQuery(query);
                if (result != null)
                {
                    Guid entityId;
                    if ((entityId = System.Linq.Enumerable.FirstOrDefault(result.Results)) != Guid.Empty)
                    {
                        var area = Workspace.Proxy.EntityManager.GetEntity<IBOArea>(entityId);
                        if (area != null)
                        {
                            // For a map, the area must support access control, have people count
                            // enabled and not be federated.
                            return area.AccessControlSupport && area.PeopleCountEnabled && !area.IsFederated;
                        }
                    }
                }

                // A map with no query result or no linked area is never supported, and the area
                // lookup is skipped.
                return false;
            }

            IBOArea area2 = Workspace.Proxy.EntityManager.GetEntity<IBOArea>(id);
            if (area2 != null)
            {
                // An area id passed directly needs people count enabled, like an area
                // reached through a map.
                return area2.AccessControlSupport && area2.PeopleCountEnabled && !area2.IsFederated;
            }

            return false;
        }
    }
}
