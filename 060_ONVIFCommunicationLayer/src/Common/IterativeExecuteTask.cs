using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// One Begin/End call of <typeparamref name="TRequest"/> as a task: the End (found on the
    /// object Begin was called on) goes to <c>onResult</c>, a failure to <c>onFailure</c>; the task
    /// completes once one of them ran.
    /// </summary>
    public class IterativeExecuteTask<TRequest, TResponse> : IterativeTask
    {
        public IterativeExecuteTask(TRequest request, Func<AsyncCallback, IAsyncResult> begin, Handler<TResponse> onResult, Handler<Exception> onFailure)
            : base(() => Steps(begin, onResult, onFailure))
        {
            Request = request;
        }

        public TRequest Request { get; private set; }

        private static IEnumerator<ITask> Steps(Func<AsyncCallback, IAsyncResult> begin, Handler<TResponse> onResult, Handler<Exception> onFailure)
        {
            PortSet<TResponse, Exception> outcome;
            try
            {
                outcome = Arbiter.FromAsyncEnd<TResponse>(begin);
            }
            catch (Exception e)
            {
                onFailure(e);
                yield break;
            }
            yield return Arbiter.Choice(outcome, onResult, onFailure);
        }
    }
}
