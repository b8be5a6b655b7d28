// Written from its caller in 039 (the access-control tab's custom card formats): one element of the system
// configuration as the access-control business object lists it, by its stored number.
namespace Lantedor.Sentinel.Common.Interfaces.DatastoreProxy
{
    public class SystemConfigData
    {
        public SystemConfigData(int id, string data)
        {
            Id = id;
            Data = data;
        }

        /// <summary>The element's stored number.</summary>
        public int Id { get; private set; }

        /// <summary>The element's XML.</summary>
        public string Data { get; private set; }
    }
}
