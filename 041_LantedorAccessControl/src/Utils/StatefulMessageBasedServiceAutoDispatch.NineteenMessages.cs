using System;
using System.Threading.Tasks;
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Utils
{
    /// <content>19 generic type parameters</content>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11, TMessage12, TMessage13, TMessage14, TMessage15, TMessage16, TMessage17, TMessage18, TMessage19> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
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
        where TMessage17 : class, TProtocol
        where TMessage18 : class, TProtocol
        where TMessage19 : class, TProtocol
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

        /// <summary>Handles messages of type TMessage17</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage17</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage17 message);

        /// <summary>Handles messages of type TMessage18</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage18</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage18 message);

        /// <summary>Handles messages of type TMessage19</summary>
        /// <param name="enteringState">The state being entering</param>
        /// <param name="message">A message of type TMessage19</param>
        protected abstract Task<TState> Handle(TState enteringState, TMessage19 message);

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
            // The checks are evaluated in declaration order, and only the first match is
            // dispatched, so at most one handler runs per message. Matching is by runtime type. A
            // message that is an instance of several listed types, whether by derivation or by
            // implementing several interfaces, goes to the lowest-numbered matching handler and to
            // no other. A derived class that reorders its type arguments changes routing without
            // any compile-time sign.
            if (t is TMessage1 m1) { return Handle(enteringState, m1); }
            // The task from the handler is returned as it is, without await. The state it
            // completes with is taken as the next state, and an exception inside it is seen by the
            // awaiting caller. A handler that throws before producing a task makes this method
            // itself throw.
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
            if (t is TMessage16 m16) { return Handle(enteringState, m16); }
            if (t is TMessage17 m17) { return Handle(enteringState, m17); }
            if (t is TMessage18 m18) { return Handle(enteringState, m18); }
            // Only a message that has failed eighteen earlier tests gets this far. If any earlier
            // type argument is the same type as this one or a base of it, those messages are
            // claimed earlier and the nineteenth handler stays unreachable for them.
            if (t is TMessage19 m19) { return Handle(enteringState, m19); }
            // Null and unlisted message kinds both end here, since an is-pattern never matches
            // null and an unknown type fails all 19 tests. The method is not async, so the
            // exception propagates synchronously to the caller rather than being returned in a
            // faulted task. Adding a kind requires both a new type argument and a new check above
            // this line.
            throw new InvalidOperationException("Unsupported message");
        }
    }
}
