/*
 * Forwards CCTV keyboard client requests to a CctvKeyboardClientServiceWrapper that it creates in
 * Initialize, and IsEntityValid delegates straight to that wrapper, so Initialize must run before
 * any validity check.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Services
{
    /// <summary>
    /// A wrapper class for CctvKeyboardClientServiceWrapper
    /// </summary>
    public sealed class CctvKeyboardClientService : LantedorService, ICctvKeyboardClientService
    {
        /// <summary>
        /// The service wrapper instance
        /// </summary>
        private CctvKeyboardClientServiceWrapper m_wrapper;

        /// <inheritdoc/>
        public void Initialize(IWorkspace workspace)
        {
            // Each Initialize call creates a new wrapper that replaces any previous one; until the
            // first call m_wrapper is null.
            m_wrapper = new CctvKeyboardClientServiceWrapper();
            m_wrapper.Initialize(workspace);
        }

        /// <inheritdoc/>
        public bool IsEntityValid(int logicalId, EntityType entityType)
        {
            return m_wrapper.IsEntityValid(logicalId, entityType);
        }
    }
}
