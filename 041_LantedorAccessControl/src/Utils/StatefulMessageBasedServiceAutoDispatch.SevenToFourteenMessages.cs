using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;
using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Utils
{
    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
        where TMessage4 : class, TProtocol
        where TMessage5 : class, TProtocol
        where TMessage6 : class, TProtocol
        where TMessage7 : class, TProtocol
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// Each of the other kinds has its own abstract overload, so a derived service must
        /// override all seven. A kind that should leave the state as it is still needs an override,
        /// one that returns a task of enteringState.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);

        /// <summary>
        /// This overload takes a ready logger and always passes a null logger tag to the base. Use
        /// the other constructor when a tag is needed.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Routes one protocol message to the Handle overload that matches its runtime type and
        /// returns that handler's task as is. The method is not async, so an unsupported message
        /// throws straight out of this call rather than coming back as a faulted task. A handler
        /// that throws before it returns its task does the same.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // Cases are tested from top to bottom and the first match wins. If one message type
            // derives from a type listed earlier, or the same type is listed twice, the later
            // handler is never reached. The compiler cannot warn about this because the types are
            // generic parameters.
            switch (t)
            {
                // The pattern variable has the static type TMessage1, so the call is bound to the
                // TMessage1 overload when this class is compiled, not chosen again at run time.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                // TMessage7 is tested last, so a message that is also an instance of an earlier
                // type goes to that earlier handler instead.
                case TMessage7 message: return Handle(enteringState, message);
                // This is reached for a null message, because type patterns never match null. It
                // is also reached for any TProtocol value whose type is none of the seven. The
                // exception text does not name the offending type.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }

    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage8">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
        where TMessage4 : class, TProtocol
        where TMessage5 : class, TProtocol
        where TMessage6 : class, TProtocol
        where TMessage7 : class, TProtocol
        where TMessage8 : class, TProtocol
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// All eight overloads are abstract, so a concrete service has to implement each one, even
        /// for kinds that do not change the state.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);

        /// <summary>
        /// The tag is fixed to null here. Only the constructor without a logger argument forwards a
        /// caller's loggerTag.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Sends one message to the handler for its runtime type and hands back the handler's task
        /// without awaiting it. Because this is not an async method, the exception for an unknown
        /// kind is thrown to the caller directly.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // Order matters: a message matching several listed types takes the first case only.
            // Keep subtypes above their base types, or the subtype handler is dead code.
            switch (t)
            {
                // Binding the match to a TMessage1 variable is what selects the TMessage1 overload
                // at compile time. Without the typed variable, the call would not resolve to a
                // specific handler.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                case TMessage7 message: return Handle(enteringState, message);
                // TMessage8 is checked after the other seven, so a message that also matches one
                // of them never gets here.
                case TMessage8 message: return Handle(enteringState, message);
                // A null message and any protocol type outside the eight listed both land here and
                // throw InvalidOperationException.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }

    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage8">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage9">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
        where TMessage1 : class, TProtocol
        where TMessage2 : class, TProtocol
        where TMessage3 : class, TProtocol
        where TMessage4 : class, TProtocol
        where TMessage5 : class, TProtocol
        where TMessage6 : class, TProtocol
        where TMessage7 : class, TProtocol
        where TMessage8 : class, TProtocol
        where TMessage9 : class, TProtocol
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// One abstract overload per kind, nine in all. Every one must be overridden before the
        /// service can be instantiated.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);

        /// <summary>
        /// This overload always gives the base a null logger tag. The other constructor is the only
        /// way to supply one.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Picks the handler by runtime type and returns its task directly. Since nothing here is
        /// awaited, an unsupported message raises synchronously instead of producing a faulted
        /// task.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // The first matching case wins. A type that derives from one listed before it is
            // routed to the earlier handler, and nothing warns about this for generic type
            // parameters.
            switch (t)
            {
                // The typed pattern variable fixes which Handle overload is called. Resolution
                // happens when this generic class is compiled.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                case TMessage7 message: return Handle(enteringState, message);
                case TMessage8 message: return Handle(enteringState, message);
                // TMessage9 comes last, so its handler only sees messages that are none of the
                // eight types above.
                case TMessage9 message: return Handle(enteringState, message);
                // Null messages fall through to here, since a type pattern never matches null. So
                // does any TProtocol value of an unlisted type.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }

    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage8">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage9">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage10">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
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
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// Ten abstract overloads follow the same rule: each kind needs an override in the derived
        /// service.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage10 message);

        /// <summary>
        /// The base receives null as the logger tag from this overload, whatever logger is passed.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Dispatches a single message by runtime type and returns the handler's task unchanged.
        /// The unsupported-message exception escapes this call directly because the method is not
        /// async.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // Cases run in declaration order and stop at the first match. A subtype placed below
            // its base type never reaches its own handler.
            switch (t)
            {
                // Each case's variable carries the exact message type, which is what binds the
                // call to the matching overload.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                case TMessage7 message: return Handle(enteringState, message);
                case TMessage8 message: return Handle(enteringState, message);
                case TMessage9 message: return Handle(enteringState, message);
                // Checked last, so TMessage10 handles only messages that matched none of the nine
                // earlier types.
                case TMessage10 message: return Handle(enteringState, message);
                // Throws for null and for any message type not among the ten. The text does not
                // say which type it was.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }

    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage8">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage9">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage10">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage11">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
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
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// Eleven abstract overloads. A derived service cannot compile as a concrete class until it
        /// overrides all of them.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage10 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage11 message);

        /// <summary>
        /// No logger tag can be given through this overload; null is always forwarded.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Routes by runtime type and passes the handler's task straight back. An unknown kind
        /// throws synchronously, not as a faulted task.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // The first match wins, so type order is significant when message types share a
            // hierarchy or repeat.
            switch (t)
            {
                // The typed variable makes this call bind to the TMessage1 overload when the class
                // is compiled.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                case TMessage7 message: return Handle(enteringState, message);
                case TMessage8 message: return Handle(enteringState, message);
                case TMessage9 message: return Handle(enteringState, message);
                case TMessage10 message: return Handle(enteringState, message);
                // TMessage11 is the last candidate; anything also matching an earlier type is
                // handled there instead.
                case TMessage11 message: return Handle(enteringState, message);
                // Reached for null, which no type pattern matches, and for every TProtocol type
                // outside the eleven.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }

    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage8">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage9">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage10">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage11">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage12">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11, TMessage12>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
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
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// Twelve abstract overloads, all of which a concrete service must override.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage10 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage11 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage12 message);

        /// <summary>
        /// The logger tag is always null when this constructor is used.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Dispatches by runtime type without awaiting, so the handler's task is the result. An
        /// unsupported message throws from this call itself.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // Top to bottom, first match only. Order subtypes before their base types, or their
            // handlers are never called.
            switch (t)
            {
                // The call resolves to the TMessage1 overload because message is statically typed
                // as TMessage1.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                case TMessage7 message: return Handle(enteringState, message);
                case TMessage8 message: return Handle(enteringState, message);
                case TMessage9 message: return Handle(enteringState, message);
                case TMessage10 message: return Handle(enteringState, message);
                case TMessage11 message: return Handle(enteringState, message);
                // TMessage12 is reached only when none of the eleven earlier types matched.
                case TMessage12 message: return Handle(enteringState, message);
                // A null message or an unlisted protocol type throws InvalidOperationException
                // here.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }

    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage8">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage9">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage10">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage11">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage12">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage13">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11, TMessage12, TMessage13>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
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
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// Thirteen abstract overloads; each kind needs its own override in the derived service.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage10 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage11 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage12 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage13 message);

        /// <summary>
        /// This overload forwards a null logger tag unconditionally.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Selects the handler by runtime type and returns its task as is. Because the method is
        /// not async, the exception for an unknown kind is thrown directly.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // Evaluation stops at the first matching case, so overlapping message types go to
            // whichever is listed first.
            switch (t)
            {
                // Binding to a TMessage1 variable selects the matching Handle overload at compile
                // time.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                case TMessage7 message: return Handle(enteringState, message);
                case TMessage8 message: return Handle(enteringState, message);
                case TMessage9 message: return Handle(enteringState, message);
                case TMessage10 message: return Handle(enteringState, message);
                case TMessage11 message: return Handle(enteringState, message);
                case TMessage12 message: return Handle(enteringState, message);
                // TMessage13 is tested last and only sees messages matching none of the twelve
                // above.
                case TMessage13 message: return Handle(enteringState, message);
                // Null never matches a type pattern, so it ends up here along with any unlisted
                // message type.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }

    /// <summary>
    /// Stateful Message based service
    /// </summary>
    /// <typeparam name="TProtocol">Protocol for this service</typeparam>
    /// <typeparam name="TState">Type that this service will have with state</typeparam>
    /// <typeparam name="TMessage1">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage2">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage3">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage4">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage5">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage6">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage7">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage8">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage9">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage10">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage11">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage12">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage13">TMessage containing TProtocol</typeparam>
    /// <typeparam name="TMessage14">TMessage containing TProtocol</typeparam>
    public abstract class StatefulMessageBasedServiceAutoDispatch<TProtocol, TState, TMessage1, TMessage2, TMessage3, TMessage4, TMessage5, TMessage6, TMessage7, TMessage8, TMessage9, TMessage10, TMessage11, TMessage12, TMessage13, TMessage14>
        : StatefulMessageBasedServiceAutoDispatch<TProtocol, TState>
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
    {
        /// <summary>
        /// Handle a message of type TMessage1.
        /// </summary>
        /// <param name="enteringState">The enteringState for the message being handled</param>
        /// <param name="message">the message of TMessage1</param>
        /// <returns>a new state for this service or the current one</returns>
        protected abstract Task<TState> Handle(TState enteringState, TMessage1 message);
        /// <summary>
        /// Fourteen abstract overloads, the largest variant. Every kind must be overridden.
        /// </summary>
        protected abstract Task<TState> Handle(TState enteringState, TMessage2 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage3 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage4 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage5 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage6 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage7 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage8 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage9 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage10 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage11 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage12 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage13 message);
        protected abstract Task<TState> Handle(TState enteringState, TMessage14 message);

        /// <summary>
        /// The base always gets null for the logger tag from this constructor.
        /// </summary>
        protected StatefulMessageBasedServiceAutoDispatch(
            ILogger logger,
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false)
            : base(logger, loggerName, initialState, threadPool, letItCrash, null)
        { }

        /// <summary>
        /// When inheriting this class with different levels of state, the constructor must call the appropriate parent constructor
        /// specifying the level of state that's going to be handled as well as which loggerName you want to you in your service.
        /// </summary>
        /// <param name="loggerName">The logger that will be used in that service</param>
        /// <param name="initialState">The enteringState we want the service to start with</param>
        /// <param name="threadPool">The thread pool you wish to use to dispatch messages</param>
        /// <param name="letItCrash">Does the service crash when it should not?</param>
        /// <param name="loggerTag">An optional tag for a proper diagnostics</param>
        protected StatefulMessageBasedServiceAutoDispatch(
            string loggerName,
            TState initialState,
            IThreadPool threadPool,
            bool letItCrash = false,
            object loggerTag = null)
            : base(loggerName, initialState, threadPool, letItCrash, loggerTag)
        { }

        /// <summary>
        /// Routes one message by runtime type and returns the handler's task unchanged. An
        /// unsupported message throws synchronously since nothing here is awaited.
        /// </summary>
        protected override Task<TState> DispatchIndividualMessageAsync(TState enteringState, TProtocol t)
        {
            // The first matching case wins. Listing a base type above a type derived from it hides
            // the derived type's handler.
            switch (t)
            {
                // The statically typed pattern variable is what ties this call to the TMessage1
                // overload.
                case TMessage1 message: return Handle(enteringState, message);
                case TMessage2 message: return Handle(enteringState, message);
                case TMessage3 message: return Handle(enteringState, message);
                case TMessage4 message: return Handle(enteringState, message);
                case TMessage5 message: return Handle(enteringState, message);
                case TMessage6 message: return Handle(enteringState, message);
                case TMessage7 message: return Handle(enteringState, message);
                case TMessage8 message: return Handle(enteringState, message);
                case TMessage9 message: return Handle(enteringState, message);
                case TMessage10 message: return Handle(enteringState, message);
                case TMessage11 message: return Handle(enteringState, message);
                case TMessage12 message: return Handle(enteringState, message);
                case TMessage13 message: return Handle(enteringState, message);
                // TMessage14 is the final candidate and handles only messages that are none of the
                // thirteen earlier types.
                case TMessage14 message: return Handle(enteringState, message);
                // Throws for a null message and for any TProtocol value whose type is not one of
                // the fourteen.
                default: throw new InvalidOperationException("Unsupported message");
            }
        }
    }
}
