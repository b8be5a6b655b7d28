using System.Collections.Generic;

namespace Lantedor.StreamManagement.EventArgs
{
    /// <summary>
    /// Event args used to publish entities updates.
    /// </summary>
    /// <typeparam name="T">Type of entity that was updated.</typeparam>
    public class EntityUpdatedEventArgs<T> : System.EventArgs where T : class
    {
        /// <summary>
        /// List of updated configurations.
        /// </summary>
        public IList<T> Configs { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configs">List of the updated configurations.</param>
        public EntityUpdatedEventArgs(IList<T> configs)
            : base()
        {
            // The list is kept by reference, so later changes to it show through Configs.
            Configs = configs;
        }
    }
}
