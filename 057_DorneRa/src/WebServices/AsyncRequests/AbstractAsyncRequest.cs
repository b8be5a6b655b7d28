namespace DorneRa.WebServices.AsyncRequests
{
    using System;
    using System.Threading;

    internal delegate void OnAsyncRequestCompletedDelegate(object sender);

    /// <summary>
    /// A request driven by the SOAP clients' completion events: BeginAsyncRequest starts it,
    /// OnAsyncRequestCompletedEvent is raised once when it ends (reply, failure or disposal), and
    /// EndAsyncRequest rethrows the failure it recorded.
    /// </summary>
    internal abstract class AbstractAsyncRequest : AbstractBaseAsyncRequest, IAsyncRequest
    {
        protected Exception m_exception;
        private int m_completed;

        protected AbstractAsyncRequest(IRequestContext requestContext) : base(requestContext)
        {
        }

        public event OnAsyncRequestCompletedDelegate OnAsyncRequestCompletedEvent;

        public abstract void BeginAsyncRequest();

        public void EndAsyncRequest()
        {
            if (m_exception != null)
            {
                throw new InvalidOperationException(m_exception.Message, m_exception);
            }
        }

        /// <summary>Raises completion the first time only; later calls (a disposal after the reply) do nothing.</summary>
        protected void OnAsyncRequestCompleted()
        {
            if (Interlocked.Exchange(ref m_completed, 1) == 0)
            {
                var handler = OnAsyncRequestCompletedEvent;
                if (handler != null)
                {
                    handler(this);
                }
            }
        }
    }
}
