namespace DorneRa.WebServices.AsyncRequests
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;

    /// <summary>
    /// Keeps the pending request of each unit. A request still pending after Timeout milliseconds is
    /// removed and disposed, which releases its caller; RemoveRequest removes and disposes at once.
    /// </summary>
    internal class AsyncRequestManager
    {
        public const long DefaultTimeout = 30000;

        private readonly ConcurrentDictionary<Guid, IAsyncRequest> m_requests = new ConcurrentDictionary<Guid, IAsyncRequest>();

        public AsyncRequestManager()
        {
            Timeout = DefaultTimeout;
        }

        /// <summary>Milliseconds a request may stay pending; 0 or less waits for ever.</summary>
        public long Timeout { get; set; }

        public void AddRequest(IAsyncRequest request)
        {
            var unitGuid = request.RequestContext.UnitGuid;
            m_requests[unitGuid] = request;

            var timeout = Timeout;
            if (timeout > 0)
            {
                Task.Delay(TimeSpan.FromMilliseconds(timeout)).ContinueWith(t =>
                {
                    if (((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<Guid, IAsyncRequest>>)m_requests)
                        .Remove(new System.Collections.Generic.KeyValuePair<Guid, IAsyncRequest>(unitGuid, request)))
                    {
                        request.Dispose();
                    }
                });
            }
        }

        public void RemoveRequest(Guid unitGuid)
        {
            IAsyncRequest request;
            if (m_requests.TryRemove(unitGuid, out request))
            {
                request.Dispose();
            }
        }
    }
}
