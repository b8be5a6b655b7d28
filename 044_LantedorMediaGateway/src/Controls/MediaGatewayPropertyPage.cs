using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.Media.Gateway.Controls
{
    /// <summary>
    /// The Config Tool page of the role's settings (ports, web path, multicast, RTSP
    /// authentication). Its view is the Config Tool's, which is not in the checkout; the page keeps
    /// the settings it shows, read from the role.
    /// </summary>
    public class MediaGatewayPropertyPage : IEntityConfigurationPage
    {
        public IBORole Role { get; private set; }
        public RtspMediaRouterXml Configuration { get; private set; }

        public void Initialize(IWorkspace workspace, IBORole role)
        {
            Role = role;
            Configuration = RtspMediaRouterXml.Deserialize(role.SpecificXml);
        }
    }
}
