using System;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Represents the results of an entity update.
    /// </summary>
    public interface IEntityUpdateResult
    {
        /// <summary>
        /// Gets a value indicating whether the update was successful.
        /// </summary>
        bool Success { get; }

        /// <summary>
        /// The id of the entity relative to the action.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// If exists, the guid that is related to the <see cref="Guid"/>.
        /// </summary>
        /// <remarks>
        /// This can be a second entity or a guid that is not an entity.
        /// </remarks>
        Guid GuidParam { get; }

        /// <summary>
        ///  Gets the error that was produce from a DoUpdate.    
        /// </summary>
        Exception Origin { get; }
    }
}
