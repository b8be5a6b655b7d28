// Written from its callers in 045 (a description made of one resource string, with no parameters).
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces;
using DescriptionHelper = Lantedor.Directory.Proxy.Helpers.DescriptionHelper;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public static class EventManagerExtensions
    {
        public static DescriptionHelper BuildDescriptionHelper(this IEventManager eventManager, int resourceId)
        {
            return eventManager.BuildDescriptionHelper(new List<Parameter>(), resourceId);
        }
    }
}
