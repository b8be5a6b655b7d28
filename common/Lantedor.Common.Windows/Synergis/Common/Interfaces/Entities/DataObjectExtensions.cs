// Written from its callers in 054 (the tailing panel takes entities dragged from a browser), which read the drag data
// 049's entity browser popup puts: one entity item, or a list of them.
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.Entities
{
    public static class DataObjectExtensions
    {
        /// <summary>The one entity item dragged, or null when the data holds none.</summary>
        public static IEntityItem GetFirstEntityItem(this IDataObject data)
        {
            return data != null && data.GetDataPresent(typeof(IEntityItem)) ? data.GetData(typeof(IEntityItem)) as IEntityItem : null;
        }

        /// <summary>The entity items dragged together, or null when the data holds no list of them.</summary>
        public static IEnumerable<IEntityItem> GetListEntityItems(this IDataObject data)
        {
            return data != null && data.GetDataPresent(typeof(IEnumerable<IEntityItem>)) ? data.GetData(typeof(IEnumerable<IEntityItem>)) as IEnumerable<IEntityItem> : null;
        }
    }
}
