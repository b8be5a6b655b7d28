/*
 * Receives Notify messages as one shared WCF service instance that accepts concurrent calls, and
 * passes each one to subscribers of its Notification event. The event manager attaches its handler
 * before placing this object in a ServiceHost. The synchronous Notify and the Begin/End pair both
 * end in OnNotify.
 */
using System;
using OnvifServicesSoap.OnvifServiceReferencesSoap;

namespace ONVIFUnitDriver.Events
{
    [System.ServiceModel.ServiceBehavior(
    InstanceContextMode = System.ServiceModel.InstanceContextMode.Single,
    ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
    public class OnvifNotificationListener: NotificationConsumer
    {
        public delegate void NotificationHandler(Notify1 notification);
        public event NotificationHandler Notification;

        public void Notify(Notify1 notification)
        {
            if (notification != null)
            {
                OnNotify(notification);
            }
        }

        public IAsyncResult BeginNotify(Notify1 request, AsyncCallback callback, object asyncState)
        {
            // Starts no work and never calls the callback; the request reaches subscribers only
            // when EndNotify receives this result.
            return new CompletedAsyncResult<Notify1>(request);
        }

        public void EndNotify(IAsyncResult result)
        {
            CompletedAsyncResult<Notify1> asyncResult = result as CompletedAsyncResult<Notify1>;
            if (asyncResult != null && asyncResult.IsCompleted)
            {
                OnNotify(asyncResult.Data);
            }
        }

        protected void OnNotify(Notify1 notification)
        {
            // The local copy keeps an unsubscribe between the check and the call from leaving the
            // delegate null.
            NotificationHandler handler = Notification;
            if (handler != null)
            {
                handler(notification);
            }
        }
    }
}
