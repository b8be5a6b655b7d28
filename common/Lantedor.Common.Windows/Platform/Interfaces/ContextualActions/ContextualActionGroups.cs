// Written from its caller in 039 (the relation contextual action group takes its id from here, so that the
// actions naming the group join it).
using System;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    /// <summary>The ids of the contextual action groups that actions of several modules share.</summary>
    public static class ContextualActionGroups
    {
        /// <summary>The relations group; a new guid (the product's is not in the checkout): it only has to be distinct.</summary>
        public static readonly Guid Relation = new Guid("5b0c2f4e-3a61-4d8e-9c27-8e1f6a4d2b93");
    }
}
