// Written from its callers in 054 (the sequence page lists, moves and deletes a sequence's children).
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>One entity of a sequence as the page lists it: the child and the entity's name.</summary>
    public class SequenceChildModel
    {
        public SequenceChildModel(SequenceChild child, string name)
        {
            Child = child;
            Name = name;
        }

        public SequenceChild Child { get; }

        public string Name { get; }
    }
}
