using System.Collections.Generic;

namespace Lantedor.StreamManagement.EventArgs
{
    /// <summary>
    /// Event args used to publish entities removing.
    /// </summary>
    /// <typeparam name="T">Type of the Entity to be removed</typeparam>
    public class EntityRemovedEventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// GUIDs of the entities to be removed.
        /// </summary>
        public IEnumerable<T> Ids { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ids">IDs of removed Entities.</param>
        public EntityRemovedEventArgs(IEnumerable<T> ids)
            : base()
        {
            // The sequence is stored as given, not copied, so a lazy sequence is evaluated each
            // time Ids is enumerated.
            this.Ids = ids;
        }
    }
}
