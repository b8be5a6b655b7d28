/*
 * Carries the interface-and-address pairs whose boards' EEPROM values are to be read; the list is
 * stored as passed, not copied.
 */
using System.Collections.Generic;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Actions;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Queries
{
    /// <summary>Reads EEPROM values of boards.</summary>
    public class QueryEEPROMAction : VertXSpecificAction
    {
        public QueryEEPROMAction(List<InterfaceAndAddress> query)
        {
            Query = query;
        }

        public List<InterfaceAndAddress> Query { get; private set; }
    }
}
