using System;
using System.Threading.Tasks;
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Utils
{
    /// <content>16 generic type parameters</content>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11, TMessage12, TMessage13, TMessage14, TMessage15, TMessage16> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
        where TMessage4 : class, TProtocol
        where TMessage5 : class, TProtocol
        where TMessage6 : class, TProtocol
        where TMessage7 : class, TProtocol
        where TMessage8 : class, TProtocol
        where TMessage9 : class, TProtocol
        where TMessage10 : class, TProtocol
        where TMessage11 : class, TProtocol
        where TMessage12 : class, TProtocol
        where TMessage13 : class, TProtocol
        where TMessage14 : class, TProtocol
        where TMessage15 : class, TProtocol
        where TMessage16 : class, TProtocol
    {
        /// <summary>Handles messages of type TMessage1</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage1</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);

        /// <summary>Handles messages of type TMessage2</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage2</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);

        /// <summary>Handles messages of type TMessage3</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage3</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);

        /// <summary>Handles messages of type TMessage4</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage4</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);

        /// <summary>Handles messages of type TMessage5</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage5</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);

        /// <summary>Handles messages of type TMessage6</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage6</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);

        /// <summary>Handles messages of type TMessage7</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage7</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);

        /// <summary>Handles messages of type TMessage8</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage8</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);

        /// <summary>Handles messages of type TMessage9</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage9</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);

        /// <summary>Handles messages of type TMessage10</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage10</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage10 message);

        /// <summary>Handles messages of type TMessage11</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage11</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage11 message);

        /// <summary>Handles messages of type TMessage12</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage12</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage12 message);

        /// <summary>Handles messages of type TMessage13</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage13</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage13 message);

        /// <summary>Handles messages of type TMessage14</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage14</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage14 message);

        /// <summary>Handles messages of type TMessage15</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage15</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage15 message);

        /// <summary>Handles messages of type TMessage16</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage16</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage16 message);

        /// <summary>Constructor</summary>
        /// <param name="logger">The logger used to log messages</param>
        /// <param name="loggerName">Logger name (used with default logger)</param>
        /// <param name="initialState">The initial internal state of the service. Must be immutable.</param>
        /// <param name="threadPool">The thread pool in which to schedule service message handling</param>
        /// <param name="letItCrash">True to let the service crash</param>
        protected StatefulMessageBasedServiceAutoDispatch(ILogger logger, string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false) : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        {
        }

        /// <summary>Constructor</summary>
        /// <param name="loggerName">Logger name (used with default logger)</param>
        /// <param name="initialState">The initial internal state of the service. Must be immutable.</param>
        /// <param name="threadPool">The thread pool in which to schedule service message handling</param>
        /// <param name="letItCrash">True to let the service crash</param>
        /// <param name="loggerTag">Logger tag (used with default logger)</param>
        protected StatefulMessageBasedServiceAutoDispatch(string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false, object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        /// <summary>Handles dispatch to every individual handler method</summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // Type tests run in declaration order and stop at the first match, so a message is
            // handed to exactly one handler or to none. Matching uses the runtime type. An
            // instance that fits several listed types, through inheritance or several interfaces,
            // is routed to the lowest-numbered one only. Changing the order of type arguments in a
            // subclass changes which handler runs.
            if (t is TMessage1 m1) { return Handle(enteringState, m1); }
            // The handler's task is passed back untouched, not awaited here. Its result is the
            // state the service moves to, and its failure surfaces wherever the caller awaits it.
            // A handler that throws synchronously throws out of this method.
            if (t is TMessage2 m2) { return Handle(enteringState, m2); }
            if (t is TMessage3 m3) { return Handle(enteringState, m3); }
            if (t is TMessage4 m4) { return Handle(enteringState, m4); }
            if (t is TMessage5 m5) { return Handle(enteringState, m5); }
            if (t is TMessage6 m6) { return Handle(enteringState, m6); }
            if (t is TMessage7 m7) { return Handle(enteringState, m7); }
            if (t is TMessage8 m8) { return Handle(enteringState, m8); }
            if (t is TMessage9 m9) { return Handle(enteringState, m9); }
            if (t is TMessage10 m10) { return Handle(enteringState, m10); }
            if (t is TMessage11 m11) { return Handle(enteringState, m11); }
            if (t is TMessage12 m12) { return Handle(enteringState, m12); }
            if (t is TMessage13 m13) { return Handle(enteringState, m13); }
            if (t is TMessage14 m14) { return Handle(enteringState, m14); }
            if (t is TMessage15 m15) { return Handle(enteringState, m15); }
            // A message of the sixteenth kind is tested against all fifteen earlier types before
            // it lands here. If one of them is the same type, or a base of this one, this handler
            // is never reached for it.
            if (t is TMessage16 m16) { return Handle(enteringState, m16); }
            // Both a null message and a message of an unlisted type end here, since an is-pattern
            // is false for null. Because the method is not async, the caller sees this exception
            // at the call itself rather than when awaiting a task.
            throw new InvalidOperationException("Unsupported message");
        }
    }
}
