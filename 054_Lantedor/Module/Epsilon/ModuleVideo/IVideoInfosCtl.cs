// Written from its callers in 054 (the stream information popup shows the control the video service builds;
// VideoInfosCtl implements it).
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.ModuleVideo
{
    /// <summary>A control that shows the stream information of a video content.</summary>
    public interface IVideoInfosCtl : IDisposable
    {
        IVideoContent VideoContent { get; set; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace);
    }
}
