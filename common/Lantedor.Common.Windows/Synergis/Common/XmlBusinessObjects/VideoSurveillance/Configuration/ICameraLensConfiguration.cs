// Written from its callers in 054 (the camera hardware page hosts a lens type's configuration control).
using System;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.Configuration
{
    /// <summary>The configuration control of a lens type, built by its lens extension.</summary>
    public interface ICameraLensConfiguration
    {
        /// <summary>The control the lens calibration dialog shows.</summary>
        System.Windows.Controls.UserControl Control { get; }

        /// <summary>False when the dialog showing the control keeps its size.</summary>
        bool ControlWindowResizeSupported { get; }

        /// <summary>The lens the control edits.</summary>
        ILens Lens { get; set; }

        /// <summary>Loads the camera's configuration; the viewer shows its video to calibrate against.</summary>
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid camera, IVideoViewer viewer);
    }
}
