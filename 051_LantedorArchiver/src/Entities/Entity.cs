// Written from its callers (IArchiverAgent.Initialize, ArchiverAgentBridge): an entity the role
// hands the agent with its configuration.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Archiver.Entities
{
    /// <summary>An entity of the role the agent archives for: its id, name and type.</summary>
    [Serializable]
    public class Entity
    {
        public Entity(Guid guid, string name, EntityType type)
        {
            Guid = guid;
            Name = name ?? string.Empty;
            Type = type;
        }

        public Guid Guid { get; private set; }
        public string Name { get; private set; }
        public EntityType Type { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", Type, Name, Guid);
        }
    }
}
