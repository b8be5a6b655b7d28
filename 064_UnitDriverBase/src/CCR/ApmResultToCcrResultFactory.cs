/*
 * Turns an asynchronous-programming-model completion into CCR messages. Create binds the two ports
 * and the End method into a private object and returns its method as the AsyncCallback. On
 * completion that callback runs the End method and posts either its result or the exception it
 * raised.
 */
using System;
using Microsoft.Ccr.Core;

namespace UnitDriverBase.CCR
{
    internal sealed class ApmResultToCcrResultFactory
    {
        public delegate TResult ApmEndMethod<TResult>(IAsyncResult ar);

        public static AsyncCallback Create<TResult>(Port<TResult> portResult, Port<Exception> portException,
            ApmEndMethod<TResult> endMethod)
        {
            return new ApmResultToCcrResult<TResult>(portResult, portException, endMethod).ApmToCcrResult;
        }

        private sealed class ApmResultToCcrResult<TResult>
        {
            private ApmEndMethod<TResult> m_ApmEndMethod;
            private Port<TResult> m_portResult;
            private Port<Exception> m_portException;

            internal ApmResultToCcrResult(Port<TResult> portResult, Port<Exception> portException,
                ApmEndMethod<TResult> endMethod)
            {
                m_portResult = portResult;
                m_portException = portException;
                m_ApmEndMethod = endMethod;
            }

            /// <summary>
            /// Exceptions thrown by the End method, including those from a failed operation, go to
            /// the exception port instead of escaping the callback thread.
            /// </summary>
            internal void ApmToCcrResult(IAsyncResult ar)
            {
                try
                {
                    m_portResult.Post(m_ApmEndMethod(ar));
                }
                catch (Exception ex)
                {
                    m_portException.Post(ex);
                }
            }
        }
    }
}
