// Written from its callers in 039 (the cameras attached to doors and elevator floors).
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>A camera attached to an access point, with the PTZ preset it goes to (-1: none).</summary>
    public class CameraPTZCommand : ICameraPtzCommand
    {
        public CameraPTZCommand(Guid camera)
            : this(camera, -1)
        {
        }

        public CameraPTZCommand(Guid camera, int preset)
        {
            Camera = camera;
            Preset = preset;
        }

        public Guid Camera { get; set; }

        public int Preset { get; set; }
    }
}
