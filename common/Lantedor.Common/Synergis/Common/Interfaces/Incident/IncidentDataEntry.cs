// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    /// <summary>A piece of data attached to an incident (a tile recording, ...), by name.</summary>
    public class IncidentDataEntry
    {
        public IncidentDataEntry(string name, string data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public string Data { get; }
    }
}
