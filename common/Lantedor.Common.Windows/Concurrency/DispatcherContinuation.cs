using System;
using System.Windows.Threading;

namespace Lantedor.Concurrency
{
    /// <summary>Goes on on the dispatcher's (UI) thread.</summary>
    public sealed class DispatcherContinuation : IContinuation
    {
        private readonly Dispatcher m_dispatcher;

        private DispatcherContinuation(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
        }

        public static DispatcherContinuation Switch(Dispatcher dispatcher)
        {
            return new DispatcherContinuation(dispatcher);
        }

        void IContinuation.Schedule(Action resume)
        {
            m_dispatcher.BeginInvoke(resume);
        }
    }
}
