using System;
using System.Threading.Tasks;
using Lantedor.ServiceModel;

namespace ServerHost
{
    /// <summary>The host's end of a request a service answers later: the response, or its error, waited for.</summary>
    public class RequestCompletion<T> : IRequestCompletion<T>
    {
        private readonly TaskCompletionSource<T> m_result = new TaskCompletionSource<T>();

        public void SetResponse(T response)
        {
            m_result.TrySetResult(response);
        }

        public void SetError(Exception error)
        {
            m_result.TrySetException(error);
        }

        /// <exception cref="TimeoutException">No answer came in time.</exception>
        public T Wait(TimeSpan timeout)
        {
            if (!m_result.Task.Wait(timeout))
                throw new TimeoutException("No answer within " + timeout.TotalSeconds + " s.");
            return m_result.Task.Result;
        }
    }
}
