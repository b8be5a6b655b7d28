namespace Lantedor.AccessControl.Module.ContextualActions
{
    using System;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;

    /// <summary>
    /// The elevator contextual action group.
    /// </summary>
    [ContextualActionGroup(-1000)]
    public sealed class ElevatorContextualActionGroup : ContextualActionGroup
    {
        /// <summary>
        /// The group Id.
        /// </summary>
        public const string Identifier = "{7BD46DF0-FFA5-42DA-BAF7-C8132D15B7E6}";

        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            // Returns a new Guid on each call, always equal to Identifier, so it compares equal
            // across calls.
            get
            {
                // Built from the same constant that shunt actions pass to their attribute, so the
                // group and its members stay linked.
                return new Guid(Identifier);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElevatorContextualActionGroup"/> class.
        /// </summary>
        public ElevatorContextualActionGroup()
        {
            // The text comes from the resource table, so the label follows the operator's
            // language.
            Name = TLanguage.GetString(298); // "Elevator"
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Elevator);
        }
    }
}
