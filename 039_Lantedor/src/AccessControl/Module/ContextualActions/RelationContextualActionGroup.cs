namespace Lantedor.AccessControl.Module.ContextualActions
{
    using System;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;

    /// <summary>
    /// Relation contextual action group
    /// </summary>
    [ContextualActionGroup(4000)]
    public sealed class RelationContextualActionGroup : ContextualActionGroup
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            get
            {
                // The Id comes from the shared Relation constant, so actions that reference it
                // join this group.
                return ContextualActionGroups.Relation;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelationContextualActionGroup"/> class.
        /// </summary>
        public RelationContextualActionGroup()
        {
            // Order 4000 sorts this group after the door and elevator groups, which use -1000.
            Name = TLanguage.GetString(10795);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Relations);
        }
    }
}
