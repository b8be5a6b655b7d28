namespace Lantedor.AccessControl.Module.ContextualActions
{
    using System;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;

    /// <summary>
    /// The door contextual action group.
    /// </summary>
    [ContextualActionGroup(-1000)]
    public sealed class DoorContextualActionGroup : ContextualActionGroup
    {
        /// <summary>
        /// The group Id.
        /// </summary>
        public const string Identifier = "{E0673EB3-077F-4FCA-8053-9A92E7A94FC5}";

        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            // Each call parses Identifier again, and the result always equals that constant.
            get
            {
                // Built from Identifier, the same constant the door shunt actions reference in
                // their attributes, so they land in this group.
                return new Guid(Identifier);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorContextualActionGroup"/> class.
        /// </summary>
        public DoorContextualActionGroup()
        {
            // The label and icon are set once at construction and are not refreshed when the
            // language changes later.
            Name = TLanguage.GetString(4123); // "Door"
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Door);
        }
    }
}
