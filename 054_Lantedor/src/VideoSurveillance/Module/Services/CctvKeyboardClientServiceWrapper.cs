using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.VideoSurveillance.Module.Services
{
    /// <summary>
    /// This class gives the CCTV keyboard client service access to entities through the workspace's EntityManager.
    /// </summary>
    /// <exclude />
    sealed class CctvKeyboardClientServiceWrapper
    {
        /// <summary>
        /// The workspace for this Application
        /// </summary>
        IWorkspace m_workspace;

        /// <summary>
        /// Sets the workspace of this service.
        /// </summary>
        /// <param name="workspace">The workspace to use in this service</param>
        public void Initialize(IWorkspace workspace)
        {
            // Nothing is validated here; a null workspace makes IsEntityValid return false rather
            // than throw, and calling Initialize again replaces the previous workspace.
            m_workspace = workspace;
        }

        /// <summary>
        /// Check whether the entity is valid by checking its type and logical ID.
        /// </summary>
        /// <param name="logicalId">logical ID of the entity</param>
        /// <param name="entityType">type of the entity, eg, a camera</param>
        /// <returns>true if the entity exists, false otherwise</returns>
        public bool IsEntityValid(int logicalId, EntityType entityType)
        {
            // Before Initialize, or while the workspace has no proxy, every entity is reported as
            // invalid instead of raising an exception.
            if (m_workspace != null && m_workspace.Proxy != null)
            {
                //Check validity of the entity
                IBOEntity entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(logicalId, entityType, true); 
                // The type is compared again because the returned entity's type is not taken on
                // trust; a match on logical ID alone is not enough.
                if ((entity != null) && (entity.Type == entityType))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
