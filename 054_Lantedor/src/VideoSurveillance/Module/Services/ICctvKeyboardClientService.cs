using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Services
{
    /// <summary>
    /// Cctv keyboard client service
    /// </summary>
    public interface ICctvKeyboardClientService
    {
        /// <summary>
        /// determine if this entity have access to retrieve events
        /// </summary>
        /// <param name="logicalId"></param>
        /// <param name="entityType"></param>
        /// <returns></returns>
        bool IsEntityValid(int logicalId, EntityType entityType);
    }
}
