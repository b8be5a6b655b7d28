// Written from their callers in 049 (ConfigurationPage's camera preview).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Controls
{
    /// <summary>A control that previews the video of an entity (a camera) over the page that shows it.</summary>
    public interface IEntityPreviewControl : IDisposable
    {
        /// <summary>Raised when the user closes the preview.</summary>
        event EventHandler Closed;

        /// <summary>Gives the control its workspace; called before CanPreview and Preview.</summary>
        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        /// <summary>Indicates whether the entity has video the control can show.</summary>
        bool CanPreview(Guid entityGuid);

        /// <summary>Shows the entity's video.</summary>
        void Preview(Guid entityGuid);
    }
}

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>The video module's service to the other modules.</summary>
    public interface IVideoService
    {
        /// <summary>Creates a control that previews a camera (an IEntityPreviewControl), or null when the module has none.</summary>
        object GetPreviewControl();
    }
}
