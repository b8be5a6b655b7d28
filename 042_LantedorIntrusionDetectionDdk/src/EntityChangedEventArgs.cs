using System;
using System.Diagnostics;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Carries only the entity type, so handlers must look elsewhere for which entity changed.
    /// </summary>
    public sealed class EntityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The entity type.
        /// </summary>
        public CustomEventTargetEntityType EntityType { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="EntityChangedEventArgs"/> class.
        /// </summary>
        /// <param name="entityType">The entity type.</param>
        [DebuggerStepThrough]
        public EntityChangedEventArgs(CustomEventTargetEntityType entityType)
        {
            // DebuggerStepThrough keeps the debugger from stepping into this trivial constructor.
            EntityType = entityType;
        }
    }
}
