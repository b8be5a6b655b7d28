// Written from its callers in 054 (the stream information popup): the control that shows a video content's
// stream information.
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.ModuleVideo
{
    public interface IVideoInfosCtl : IDisposable
    {
        IVideoContent VideoContent { get; set; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace);
    }
}
