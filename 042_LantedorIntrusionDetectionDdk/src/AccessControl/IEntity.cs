using System;
using System.Windows.Media;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Represents an Access Control entity.
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// Gets the entity guid.
        /// </summary>
        Guid EntityGuid { get; }

        /// <summary>
        /// Gets the entity name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the entity <see cref="System.Type"/>.
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Gets the entity icon.
        /// </summary>
        ImageSource Icon { get; }

        /// <summary>
        /// Gets the <see cref="AccessControlEntityType"/> of the entity.
        /// </summary>
        AccessControlEntityType AccessControlEntityType { get; }

        /// <summary>
        /// Open a specific entity for edition.
        /// </summary>
        /// <returns>True upon successful open.</returns>
        bool BeginEdit();

        /// <summary>
        /// Terminates the edit session by applying all modifications to the entity.
        /// </summary>
        /// <returns>True upon successful edition of the specified entity.</returns>
        /// <devdoc>
        /// This function assumes it is called after the BeginEdit() method has been called.
        /// </devdoc>
        bool EndEdit();
    }
}
