using System;

// Written from its callers (037's position tracking, 040's area presence report): one cardholder counted present
// in an area, with the time of the access that put them there.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class PeopleCountRecord
    {
        public PeopleCountRecord(Guid cardholder, DateTime lastAccess)
        {
            Cardholder = cardholder;
            LastAccess = lastAccess;
        }

        public Guid Cardholder { get; private set; }

        public DateTime LastAccess { get; private set; }
    }
}
