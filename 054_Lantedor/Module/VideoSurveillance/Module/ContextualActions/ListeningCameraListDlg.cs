// Written from its caller in 054 (the system status page's "more information" on an application; the dialog's XAML is
// not in the checkout): asks the application for the cameras it shows (a RequestListeningCamera action sent to it,
// answered by 054's own handler with an AnswerCameraList action) and lists their names as the answer comes back.
using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Application;

namespace Lantedor.VideoSurveillance.Module.ContextualActions.SystemStatus
{
    public class ListeningCameraListDlg : WorkspaceWindow
    {
        private readonly Guid m_application;
        private readonly ListBox m_cameras = new ListBox();

        public ListeningCameraListDlg(Guid application)
        {
            m_application = application;
            Content = m_cameras;
        }

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            Title = Proxy.EntityManager.GetEntity<IBOEntity>(m_application)?.Name;
            var request = ActionBuilder.Build(ActionType.RequestListeningCamera);
            request.SourceApplication = Proxy.ApplicationGuid;
            request.DestinationApplications.Add(m_application);
            Proxy.EventManager.SendAction(request);
        }

        protected override void SubscribeProxy()
        {
            Proxy.RoutableReceived += OnRoutableReceived;
        }

        protected override void UnsubscribeProxy()
        {
            Proxy.RoutableReceived -= OnRoutableReceived;
        }

        private void OnRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            var answer = e.Routable as AnswerCameraListAction;
            if (answer == null || answer.SourceApplication != m_application || answer.Cameras == null)
                return;
            Dispatcher.BeginInvoke(new System.Action(() =>
                m_cameras.ItemsSource = answer.Cameras.Select(camera => Proxy.EntityManager.GetEntity<IBOEntity>(camera)?.Name ?? camera.ToString()).ToList()));
        }
    }
}
