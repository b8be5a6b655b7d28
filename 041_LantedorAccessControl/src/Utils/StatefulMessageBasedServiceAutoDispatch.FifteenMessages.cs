using System;
using System.Threading.Tasks;
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Utils
{
    /// <content>Variations with 15 generic type parameters</content>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11, TMessage12, TMessage13, TMessage14, TMessage15> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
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
            // Checks run from top to bottom, and the first type test that matches wins, so each
            // message reaches at most one handler. The test is on the runtime type. A message that
            // derives from or implements more than one of the listed types goes to the handler
            // with the lowest number, and the later handler never sees it. Reordering the type
            // arguments in a derived class therefore changes routing.
            if (t is TMessage1 m1) { return Handle(enteringState, m1); }
            // Each handler's task is returned as is, neither awaited nor wrapped, and whatever it
            // completes with becomes the next state. If an override throws before it hands back a
            // task, that exception leaves this method directly instead of through the task.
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
            // If the same type is given for two type arguments, the check with the higher number
            // can never succeed, because the earlier one already matches every such instance. The
            // same holds when this type derives from an earlier one.
            if (t is TMessage15 m15) { return Handle(enteringState, m15); }
            // This is reached for a null message as well as for any type not listed, because an
            // is-pattern never matches null. An unknown message fails all 15 tests before getting
            // here. The method is not async, so the exception goes straight to the caller instead
            // of coming back as a faulted task.
            throw new InvalidOperationException("Unsupported message");
        }
    }
}
