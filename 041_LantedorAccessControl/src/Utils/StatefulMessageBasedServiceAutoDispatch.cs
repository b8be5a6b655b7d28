/*
 * Abstract service bases that take a protocol message and route it to one of up to six typed
 * Handle overloads, each of which receives the current state and returns a state. A subclass names
 * the message types as generic arguments and implements one Handle per type.
 * DispatchIndividualMessageAsync tests the message against those types in declaration order and
 * calls the first overload that fits, passing the state it was given. Constructors only forward to
 * the two-parameter base; the overload taking a logger passes a null logger tag. A message
 * matching none of the types makes dispatch throw InvalidOperationException instead of returning a
 * state.
 */
using System;
using System.Threading.Tasks;
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Utils
{
    /// <summary>
    /// Single-message form: TProtocol may be broader than TMessage1, but only TMessage1 instances
    /// are accepted.
    /// </summary>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
    {
        /// <summary>
        /// Passes null as the base's logger tag; use the other constructor to supply one.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(ILogger logger, string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        {
        }

        /// <summary>
        /// Variant without a logger instance, taking a logger name and an optional tag instead.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false, object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // The is pattern also matches subclasses of TMessage1, unlike the exact-type lookup in
            // DynDispatch, and a null message fails the test.
            if (t is TMessage1 msg)
            {
                return Handle(enteringState, msg);
            }

            // Thrown synchronously rather than as a faulted task, since this method is not async.
            throw new InvalidOperationException("Unsupported message");
        }

        /// <summary>
        /// Implementations receive the message already cast to TMessage1 and return the resulting
        /// state as a task.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
    }

    /// <summary>
    /// Two-message form. When TMessage2 derives from TMessage1, a TMessage2 message passes the
    /// first test and reaches the TMessage1 handler, so list more derived types first.
    /// </summary>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
    {
        protected StatefulMessageBasedServiceAutoDispatch(ILogger logger, string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        {
        }

        protected StatefulMessageBasedServiceAutoDispatch(string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false, object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        /// <summary>
        /// Each pattern variable's static type is what selects the matching Handle overload at
        /// compile time.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // Tests run in declaration order and the first match wins; the return ends the search.
            if (t is TMessage1 msg1)
            {
                return Handle(enteringState, msg1);
            }

            if (t is TMessage2 msg2)
            {
                return Handle(enteringState, msg2);
            }

            // Reached for null and for any message of neither type.
            throw new InvalidOperationException("Unsupported message");
        }

        /// <summary>
        /// Each overload receives the message already typed, so implementations need no casts.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
    }

    /// <summary>
    /// Three-message form with the same ordered, first-match routing.
    /// </summary>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
    {
        protected StatefulMessageBasedServiceAutoDispatch(ILogger logger, string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        {
        }

        protected StatefulMessageBasedServiceAutoDispatch(string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false, object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        /// <summary>
        /// The message types may be interfaces, since the class constraint only requires reference
        /// types. A message implementing both TMessage1 and TMessage3 is handled only by the
        /// TMessage1 overload.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            if (t is TMessage1 msg1)
            {
                return Handle(enteringState, msg1);
            }

            if (t is TMessage2 msg2)
            {
                return Handle(enteringState, msg2);
            }

            if (t is TMessage3 msg3)
            {
                return Handle(enteringState, msg3);
            }

            // At most one handler runs per message, and on no match none is called before the
            // throw.
            throw new InvalidOperationException("Unsupported message");
        }

        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
    }

    /// <summary>
    /// Four-message form; constructors and routing follow the smaller forms.
    /// </summary>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
        where TMessage4 : class, TProtocol
    {
        protected StatefulMessageBasedServiceAutoDispatch(ILogger logger, string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        {
        }

        protected StatefulMessageBasedServiceAutoDispatch(string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false, object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        /// <summary>
        /// Example: with message types A, B, C, D and an incoming C, the A and B tests fail, the C
        /// test succeeds, and the task from Handle(enteringState, C) is returned.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            if (t is TMessage1 msg1)
            {
                return Handle(enteringState, msg1);
            }

            if (t is TMessage2 msg2)
            {
                return Handle(enteringState, msg2);
            }

            if (t is TMessage3 msg3)
            {
                return Handle(enteringState, msg3);
            }

            if (t is TMessage4 msg4)
            {
                return Handle(enteringState, msg4);
            }

            throw new InvalidOperationException("Unsupported message");
        }

        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
    }

    /// <summary>
    /// Five-message form; each added type adds one more test before the throw.
    /// </summary>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
        where TMessage4 : class, TProtocol
        where TMessage5 : class, TProtocol
    {
        protected StatefulMessageBasedServiceAutoDispatch(ILogger logger, string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        {
        }

        protected StatefulMessageBasedServiceAutoDispatch(string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false, object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        /// <summary>
        /// Work per message grows with the position of the matching type, up to five type tests.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            if (t is TMessage1 msg1)
            {
                return Handle(enteringState, msg1);
            }

            if (t is TMessage2 msg2)
            {
                return Handle(enteringState, msg2);
            }

            if (t is TMessage3 msg3)
            {
                return Handle(enteringState, msg3);
            }

            if (t is TMessage4 msg4)
            {
                return Handle(enteringState, msg4);
            }

            if (t is TMessage5 msg5)
            {
                return Handle(enteringState, msg5);
            }

            throw new InvalidOperationException("Unsupported message");
        }

        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
    }

    /// <summary>
    /// Six-message form, the largest in this set.
    /// </summary>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6> : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
        where TMessage4 : class, TProtocol
        where TMessage5 : class, TProtocol
        where TMessage6 : class, TProtocol
    {
        protected StatefulMessageBasedServiceAutoDispatch(ILogger logger, string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        {
        }

        protected StatefulMessageBasedServiceAutoDispatch(string loggerName, TState initialState, IThreadPool threadPool, bool letItCrash = false, object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        {
        }

        /// <summary>
        /// enteringState is passed through untouched to whichever handler matches; the dispatcher
        /// does not read or change it.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            if (t is TMessage1 msg1)
            {
                return Handle(enteringState, msg1);
            }

            if (t is TMessage2 msg2)
            {
                return Handle(enteringState, msg2);
            }

            if (t is TMessage3 msg3)
            {
                return Handle(enteringState, msg3);
            }

            if (t is TMessage4 msg4)
            {
                return Handle(enteringState, msg4);
            }

            if (t is TMessage5 msg5)
            {
                return Handle(enteringState, msg5);
            }

            if (t is TMessage6 msg6)
            {
                return Handle(enteringState, msg6);
            }

            // Messages of types outside the six listed reach this throw.
            throw new InvalidOperationException("Unsupported message");
        }

        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        /// <summary>
        /// Every overload is abstract, so a concrete subclass must implement all six, even for
        /// messages it does not expect.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
    }
}
