// Written from its callers in 039 (the door's event content, the door widget) and 043 (the intrusion area widget):
// a content that stands for an event of a source entity, with the group of that entity's contents.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface ISourceContent
    {
        /// <summary>The entity the event came from.</summary>
        Guid Source { get; }

        /// <summary>The contents of the source entity; null until they are built.</summary>
        IEntityContentGroup SourceContent { get; set; }

        event EventHandler SourceContentChanged;
    }
}
