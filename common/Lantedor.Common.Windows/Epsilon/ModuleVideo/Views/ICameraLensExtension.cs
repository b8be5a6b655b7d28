// Written from its callers in 054 (moved here from 054, so that the unit extension service can hand it on).
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.Configuration;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Epsilon.ModuleVideo.Views
{
    /// <summary>The extension of a lens type: its configuration control and copies of its lenses.</summary>
    public interface ICameraLensExtension
    {
        ICameraLensConfiguration BuildConfigurationControl(IBOVideoUnit unit);

        /// <summary>A lens of the same type and configuration that shares nothing with this one.</summary>
        ILens CopyLens(ILens lens);
    }
}
