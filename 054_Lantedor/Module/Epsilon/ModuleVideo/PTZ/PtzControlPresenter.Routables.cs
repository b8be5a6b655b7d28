// Written from its callers in PtzControlPresenter.cs, which subscribe a routable handler the checkout does not hold.
namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

    public partial class PtzControlPresenter
    {
        /// <summary>
        /// An event of the content's camera (its PTZ taken, locked, stopped or zoomed by a user, its state changed)
        /// reads the PTZ capabilities again, as an invalidation of them does: what the controls offer follows the
        /// camera's state and the user's rights over it. The product's own rule is not in the checkout.
        /// </summary>
        private void OnProxyEventReceived(object sender, RoutableReceivedEventArgs e)
        {
            var routableEvent = e.Routable as Lantedor.Synergis.Routables.Events.Event;
            if (routableEvent != null && VideoContent != null && routableEvent.SourceEntity == VideoContent.Camera)
            {
                Dispatcher.BeginInvoke(new System.Action(UpdatePtzCapabilities));
            }
        }
    }
}
