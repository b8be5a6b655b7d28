using System.Collections.Generic;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Actions;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Queries
{
    /// <summary>Reads the analog (A2D) values of reader ports.</summary>
    public class QueryADValueAction : VertXSpecificAction
    {
        public QueryADValueAction(List<InterfaceAndAddress> query)
        {
            Query = query;
        }

        public List<InterfaceAndAddress> Query { get; private set; }

        /// <summary>A query with no address yet (039's VertX input editor adds them one by one).</summary>
        public QueryADValueAction() : this(new List<InterfaceAndAddress>())
        {
        }
    }
}
