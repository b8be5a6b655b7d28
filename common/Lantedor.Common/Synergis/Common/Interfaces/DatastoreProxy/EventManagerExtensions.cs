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

        /// <summary>A description of the resource string filled with the texts, in order (054's analog monitor audit entries).</summary>
        public static DescriptionHelper BuildDescriptionHelper(this IEventManager eventManager, List<string> texts, int resourceId)
        {
            return eventManager.BuildDescriptionHelper(texts.ConvertAll(text => new Parameter(text, false)), resourceId);
        }
    }
}
