/*
 * Wraps each event-based asynchronous operation of the base service client as a CCR ITask, so CCR
 * code can wait for a reply instead of handling the Completed event itself. Every wrapper follows
 * one path: create a one-shot Port<EmptyValue>, attach a handler to that operation's Completed
 * event, start the request (with a SessionKey SOAP header when loginInfo holds a session ID), and
 * return a receiver that fires once the handler posts to the port. In every wrapper except
 * LogoutCcr, a reply error or an exception from callCompletedDelegate is handed with responseMsg
 * to SoapFaultHelper.HandleServiceException, and the port is posted after that. The receiver's own
 * handler detaches the event subscription, so the returned task has to be activated or yielded by
 * the caller. The Completed events and InnerChannel belong to this shared client instance, while
 * each port and handler belong to a single call.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ComponentModel;
using Microsoft.Ccr.Core;
using UnitDriverBase;

namespace NextivaWS
{
    /// <summary>
    /// Adds no fields of its own: all per-call state lives in locals captured by lambdas, and the
    /// only shared state is what the base client holds, namely its Completed events and its
    /// InnerChannel.
    /// </summary>
    public class ServiceClientCcr : ServiceClient
    {
        /// <summary>
        /// Passes the binding and endpoint straight to the base client; InnerChannel, on which the
        /// wrappers below open OperationContextScope, is the channel built from these two values.
        /// </summary>
        public ServiceClientCcr(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress) { }

        /// <summary>
        /// Starts the absolute-position request through callSetValueAsyncMethod and returns a
        /// receiver task that completes after the reply has gone to callCompletedDelegate or to the
        /// fault handler. The delegate receives this client and must itself start the
        /// PtzGetAbsolutePosition operation, because only that operation raises the event
        /// subscribed here; if it starts another operation or none, the port is never posted and
        /// the task never fires.
        /// </summary>
        public ITask PtzGetAbsolutePositionCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzGetAbsolutePositionCompletedEventArgs> callCompletedDelegate)
        {
            // A fresh port per call serves as a one-shot completion signal: the handler posts null
            // once and the receiver returned at the end consumes that single message.
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            // The lambda captures responseMsg, callCompletedDelegate and the port, so each
            // completion is routed to the caller that started this call; it runs on whatever
            // thread the base client raises PtzGetAbsolutePositionCompleted on.
            EventHandler<PtzGetAbsolutePositionCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    // A failed request arrives as a completed event with Error set rather than as
                    // a thrown exception; rethrowing it sends it down the same catch path as an
                    // exception from callCompletedDelegate, so the caller's delegate only sees
                    // args whose Error is null.
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // The client itself, not the original sender, is passed as sender, so the
                    // caller's handler can reach this client directly.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    // Any exception, whether a reply error or one thrown by callCompletedDelegate
                    // (a null delegate throws NullReferenceException here), is passed with
                    // responseMsg to SoapFaultHelper.HandleServiceException instead of escaping
                    // into the client's event dispatch.
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posting after the try/catch releases the waiting receiver on both the success
                // and the error path; a post inside the try would leave a failed call's task
                // pending and its handler still subscribed. The post is reached only if
                // HandleServiceException returns normally.
                taskCompletionPort.Post(null);
            };
            // Subscribing before the request starts means that a completion arriving early, even
            // before this method returns, still reaches the handler; the port keeps the posted
            // message until the receiver is activated.
            this.PtzGetAbsolutePositionCompleted += localCallbackForPort;

            // With a null loginInfo or a null or empty SessionID the request is sent from the else
            // branch, without any SessionKey header.
            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                // OperationContextScope makes a new OperationContext current for InnerChannel on
                // this thread; headers added to it go onto messages sent while the scope is open,
                // and the previous context comes back when the using block ends.
                using (new OperationContextScope(this.InnerChannel))
                {
                    // Builds a header named SessionKey in the service's XML namespace whose value
                    // is the session ID string from loginInfo.
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    // The header must be added before the request starts, and the request must
                    // start inside the scope: the outgoing message takes its headers from
                    // OperationContext.Current when it is created, and they are discarded once the
                    // scope is disposed.
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Arbiter.Receive with persist set to false creates a one-shot receiver on the port.
            // Once the caller activates or yields it and the handler's post arrives, it runs once
            // and removes the handler from PtzGetAbsolutePositionCompleted, so later completions
            // of this operation no longer reach this call's callback.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzGetAbsolutePositionCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Uses the same port, handler and receiver sequence as PtzGetAbsolutePositionCcr, but
        /// completion comes as plain AsyncCompletedEventArgs, which carries only Error, Cancelled
        /// and UserState, so the caller gets success or failure and no returned value.
        /// </summary>
        public ITask PtzSetAbsolutePositionCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Reaching this call is itself the success signal, because a non-null Error
                    // was already diverted to the catch block.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // The handler is attached to PtzSetAbsolutePositionCompleted, so
            // callSetValueAsyncMethod has to start that same operation or this call's port is
            // never posted.
            this.PtzSetAbsolutePositionCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    // The header add and the request start share one line, but their order
                    // matters: the header must be in OutgoingMessageHeaders before
                    // callSetValueAsyncMethod creates the message.
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches from PtzSetAbsolutePositionCompleted once the single post is received;
            // until the caller activates this task, the handler stays attached.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzSetAbsolutePositionCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps the PtzReboot operation with AsyncCompletedEventArgs; callCompletedDelegate runs
        /// only when the reply has no Error, so the caller tells success from failure by whether
        /// the delegate was called or the fault handler wrote to responseMsg.
        /// </summary>
        public ITask PtzRebootCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted on both paths, so the caller's task completes even after a faulted reboot
                // reply.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzRebootCompleted before callSetValueAsyncMethod runs, so a reply that
            // completes synchronously is not missed.
            this.PtzRebootCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // The one-shot receiver removes the PtzRebootCompleted handler when it consumes the
            // post.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzRebootCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps LiveMediaQuery with the typed LiveMediaQueryCompletedEventArgs; the args are
        /// handed to callCompletedDelegate unchanged, so reading any reply data from them is left
        /// to the caller's delegate.
        /// </summary>
        public ITask LiveMediaQueryCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<LiveMediaQueryCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<LiveMediaQueryCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // The delegate runs inside the try, so an exception it throws while reading
                    // the reply ends up in HandleServiceException with responseMsg, the same as a
                    // transport or SOAP fault.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // The subscription to LiveMediaQueryCompleted lives until the returned receiver fires,
            // so an unactivated task leaves this handler attached to the shared client.
            this.LiveMediaQueryCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the LiveMediaQueryCompleted handler after the single post has been consumed.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.LiveMediaQueryCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Unlike most wrappers, takes no callSetValueAsyncMethod: the request is started here by
        /// calling SessionKeepAliveAsync with no arguments, so the only per-call input that reaches
        /// the service is the SessionKey header.
        /// </summary>
        public ITask SessionKeepAliveCcr(ResponseMsg responseMsg, LoginInfo loginInfo, 
            EventHandler<SessionKeepAliveCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<SessionKeepAliveCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Runs only when SessionKeepAliveCompletedEventArgs has a null Error; a failed
                    // keep-alive goes to HandleServiceException instead.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed before SessionKeepAliveAsync starts, for the same early-completion reason
            // as in the other wrappers.
            this.SessionKeepAliveCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    // The header goes in first and SessionKeepAliveAsync runs on the next line,
                    // still inside the scope, so the keep-alive message carries the session ID.
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); 
                    this.SessionKeepAliveAsync();
                }
            }
            else
                this.SessionKeepAliveAsync();
            // Detaches the SessionKeepAliveCompleted handler once the completion post is received.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.SessionKeepAliveCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Like SessionKeepAliveCcr, starts its request directly: SessionGetTimeToLiveAsync is
        /// called with no arguments, and the typed SessionGetTimeToLiveCompletedEventArgs are
        /// passed to callCompletedDelegate on success.
        /// </summary>
        public ITask SessionGetTimeToLiveCcr(ResponseMsg responseMsg, LoginInfo loginInfo, EventHandler<SessionGetTimeToLiveCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<SessionGetTimeToLiveCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver whether the time-to-live query succeeded or faulted.
                taskCompletionPort.Post(null);
            };
            this.SessionGetTimeToLiveCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); 
                    // Must run before the using block closes so that the SessionKey header is
                    // attached to this request.
                    this.SessionGetTimeToLiveAsync();
                }
            }
            else
                this.SessionGetTimeToLiveAsync();
            // One-shot receiver; after it runs, SessionGetTimeToLiveCompleted no longer invokes
            // this call's handler.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.SessionGetTimeToLiveCompleted -= localCallbackForPort;});
        }
        
        /// <summary>
        /// Wraps GetTimeZoneInfo through callSetValueAsyncMethod, delivering the typed
        /// GetTimeZoneInfoCompletedEventArgs to callCompletedDelegate when Error is null.
        /// </summary>
        public ITask GetTimeZoneInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<GetTimeZoneInfoCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<GetTimeZoneInfoCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Only successful replies reach the delegate; on failure responseMsg is filled
                    // by the fault handler instead.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // callSetValueAsyncMethod has to start GetTimeZoneInfo, since the handler is attached
            // to GetTimeZoneInfoCompleted only.
            this.GetTimeZoneInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches the GetTimeZoneInfoCompleted handler after consuming the single post.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.GetTimeZoneInfoCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzControl; completion carries only AsyncCompletedEventArgs, so
        /// callCompletedDelegate is a success notification with no payload.
        /// </summary>
        public ITask PtzControlCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted after either the delegate or the fault handler has returned, so the
                // caller's task resumes only after responseMsg has been updated on failure.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzControlCompleted; any request the delegate starts for another
            // operation would not post this port.
            this.PtzControlCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzControlCompleted handler when the receiver fires.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzControlCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzGenericControl with AsyncCompletedEventArgs, following the same subscribe,
        /// start, receive order as the other wrappers.
        /// </summary>
        public ITask PtzGenericControlCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // A null callCompletedDelegate is not checked beforehand; calling it throws
                    // inside the try and the exception goes to HandleServiceException.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzGenericControlCompleted before callSetValueAsyncMethod is invoked.
            this.PtzGenericControlCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches the PtzGenericControlCompleted handler after the one post is received.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGenericControlCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzAllStop; callCompletedDelegate receives AsyncCompletedEventArgs only after a
        /// reply with no Error.
        /// </summary>
        public ITask PtzAllStopCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // On success the caller is notified here, before the port is posted, so the
                    // resumed CCR code runs after the delegate has finished.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Attached to PtzAllStopCompleted on this shared client.
            this.PtzAllStopCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // The receiver's handler unhooks PtzAllStopCompleted once the completion is consumed.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzAllStopCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzLock; only Error is examined, and on success the unchanged
        /// AsyncCompletedEventArgs go to callCompletedDelegate.
        /// </summary>
        public ITask PtzLockCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Signals completion on both paths, so a failed lock request still resumes the
                // caller.
                taskCompletionPort.Post(null);
            };
            this.PtzLockCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    // Header first, then callSetValueAsyncMethod inside the scope, so the lock
                    // request carries the SessionKey header.
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzLockCompleted after the post is consumed.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzLockCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzUnlock with the same structure as PtzLockCcr, subscribing to PtzUnlockCompleted
        /// instead.
        /// </summary>
        public ITask PtzUnlockCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Reached only for a reply whose Error is null.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // callSetValueAsyncMethod must start PtzUnlock, since that is the only completion this
            // handler hears.
            this.PtzUnlockCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzUnlockCompleted handler once the single post arrives.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzUnlockCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzIsLocked with the typed PtzIsLockedCompletedEventArgs; the caller's delegate
        /// gets those args unchanged and reads the reply from them.
        /// </summary>
        public ITask PtzIsLockedCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzIsLockedCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzIsLockedCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // The delegate sees only replies without Error; an exception while reading the
                    // typed args is also routed to HandleServiceException.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Attached to PtzIsLockedCompleted before the request is started.
            this.PtzIsLockedCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); 
                    // Started on its own line here, still inside the scope and after the header
                    // was added.
                    callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches the PtzIsLockedCompleted handler when the receiver runs.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzIsLockedCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzFocus; AsyncCompletedEventArgs carries no reply value, so the delegate is only
        /// a completion notice.
        /// </summary>
        public ITask PtzFocusCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver after success or after fault handling.
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzFocusCompleted ahead of the request start.
            this.PtzFocusCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // One-shot receiver that unhooks PtzFocusCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzFocusCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzIris with the same error routing: a non-null Error or a delegate exception ends
        /// in HandleServiceException with responseMsg.
        /// </summary>
        public ITask PtzIrisCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posting here, outside the try, keeps the caller's task from hanging after a
                // faulted iris request.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzIrisCompleted on the shared client instance.
            this.PtzIrisCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzIrisCompleted handler after consuming the post.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PtzIrisCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps PtzSetFeatureMode; completion is AsyncCompletedEventArgs and
        /// callSetValueAsyncMethod is responsible for starting the operation with whatever values
        /// it needs.
        /// </summary>
        public ITask PtzSetFeatureModeCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Success path only; errors never reach callCompletedDelegate.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzSetFeatureModeCompleted before starting.
            this.PtzSetFeatureModeCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    // The header's value comes from loginInfo.SessionID, which the enclosing
                    // condition has already checked to be non-empty.
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzSetFeatureModeCompleted when the single post is received.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzSetFeatureModeCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzMenu with AsyncCompletedEventArgs, following the shared subscribe, start,
        /// receive sequence.
        /// </summary>
        public ITask PtzMenuCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted whether or not the menu request succeeded.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzMenuCompleted; the delegate passed in must start PtzMenu.
            this.PtzMenuCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzMenuCompleted handler after the receiver fires.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzMenuCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzGetCapabilities with the typed PtzGetCapabilitiesCompletedEventArgs, handed
        /// unchanged to callCompletedDelegate when Error is null.
        /// </summary>
        public ITask PtzGetCapabilitiesCcr(ResponseMsg responseMsg, LoginInfo loginInfo,CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzGetCapabilitiesCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzGetCapabilitiesCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Any exception the caller's delegate throws while reading the capabilities
                    // goes to HandleServiceException.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzGetCapabilitiesCompleted before the request is started.
            this.PtzGetCapabilitiesCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches the PtzGetCapabilitiesCompleted handler once the completion is consumed.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGetCapabilitiesCompleted -= localCallbackForPort; });
        }
        
        /// <summary>
        /// Wraps IsPtzCapabilitySupported with typed IsPtzCapabilitySupportedCompletedEventArgs;
        /// the reply is read by callCompletedDelegate, not by this wrapper.
        /// </summary>
        public ITask IsPtzCapabilitySupportedCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<IsPtzCapabilitySupportedCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<IsPtzCapabilitySupportedCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver after success or fault handling.
                taskCompletionPort.Post(null);
            };
            // Attached to IsPtzCapabilitySupportedCompleted on the shared client.
            this.IsPtzCapabilitySupportedCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the IsPtzCapabilitySupportedCompleted handler after the post arrives.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.IsPtzCapabilitySupportedCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzGetPresetInfo with typed PtzGetPresetInfoCompletedEventArgs delivered to
        /// callCompletedDelegate on success.
        /// </summary>
        public ITask PtzGetPresetInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzGetPresetInfoCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzGetPresetInfoCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Only Error is checked before this call; the args are otherwise passed
                    // through as received.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzGetPresetInfoCompleted before callSetValueAsyncMethod starts the
            // query.
            this.PtzGetPresetInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // One-shot receiver that unhooks PtzGetPresetInfoCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGetPresetInfoCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzCreateAndSavePresetInfo with typed
        /// PtzCreateAndSavePresetInfoCompletedEventArgs; whatever the reply carries reaches the
        /// caller only through callCompletedDelegate.
        /// </summary>
        public ITask PtzCreateAndSavePresetInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzCreateAndSavePresetInfoCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzCreateAndSavePresetInfoCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted on success and on fault, so the caller always gets control back after
                // HandleServiceException returns.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzCreateAndSavePresetInfoCompleted ahead of the request.
            this.PtzCreateAndSavePresetInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzCreateAndSavePresetInfoCompleted after consuming the post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzCreateAndSavePresetInfoCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzUpdatePresetInfo; completion has plain AsyncCompletedEventArgs, so success is
        /// signalled only by the delegate being called.
        /// </summary>
        public ITask PtzUpdatePresetInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Runs only when the update reply has no Error.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzUpdatePresetInfoCompleted before starting.
            this.PtzUpdatePresetInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzUpdatePresetInfoCompleted handler when the receiver runs.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzUpdatePresetInfoCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzDeletePreset with AsyncCompletedEventArgs and the shared error routing through
        /// HandleServiceException.
        /// </summary>
        public ITask PtzDeletePresetCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the waiting receiver after either path.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzDeletePresetCompleted; callSetValueAsyncMethod must start
            // PtzDeletePreset.
            this.PtzDeletePresetCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzDeletePresetCompleted after the single post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzDeletePresetCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzGetNumberOfSupportedPreset with typed args passed unchanged to
        /// callCompletedDelegate on success.
        /// </summary>
        public ITask PtzGetNumberOfSupportedPresetCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzGetNumberOfSupportedPresetCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzGetNumberOfSupportedPresetCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // The delegate reads the reply from
                    // PtzGetNumberOfSupportedPresetCompletedEventArgs; this wrapper does not
                    // inspect it.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzGetNumberOfSupportedPresetCompleted before the request starts.
            this.PtzGetNumberOfSupportedPresetCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzGetNumberOfSupportedPresetCompleted handler after the receiver fires.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGetNumberOfSupportedPresetCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzGotoPreset; completion is AsyncCompletedEventArgs with no reply value.
        /// </summary>
        public ITask PtzGotoPresetCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted after success or fault handling, resuming the caller's CCR code.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzGotoPresetCompleted ahead of the request start.
            this.PtzGotoPresetCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // One-shot receiver that unhooks PtzGotoPresetCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGotoPresetCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzGetPatternInfo with typed PtzGetPatternInfoCompletedEventArgs delivered on
        /// success.
        /// </summary>
        public ITask PtzGetPatternInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzGetPatternInfoCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzGetPatternInfoCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // A non-null Error never reaches this line, because it was thrown and caught
                    // above.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzGetPatternInfoCompleted before callSetValueAsyncMethod runs.
            this.PtzGetPatternInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzGetPatternInfoCompleted once the post is consumed.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGetPatternInfoCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzCreateAndSavePatternInfo with typed args passed through to
        /// callCompletedDelegate when Error is null.
        /// </summary>
        public ITask PtzCreateAndSavePatternInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzCreateAndSavePatternInfoCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzCreateAndSavePatternInfoCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver on both the success and the fault path.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzCreateAndSavePatternInfoCompleted before starting.
            this.PtzCreateAndSavePatternInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzCreateAndSavePatternInfoCompleted handler after the single post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzCreateAndSavePatternInfoCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzUpdatePatternInfo with AsyncCompletedEventArgs; the delegate call is the only
        /// success signal.
        /// </summary>
        public ITask PtzUpdatePatternInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Reached only for a reply without Error.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzUpdatePatternInfoCompleted ahead of the request.
            this.PtzUpdatePatternInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzUpdatePatternInfoCompleted when the receiver runs.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzUpdatePatternInfoCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzDeletePattern with AsyncCompletedEventArgs and the same fault routing as the
        /// other wrappers.
        /// </summary>
        public ITask PtzDeletePatternCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted after either the delegate or HandleServiceException has returned.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzDeletePatternCompleted; callSetValueAsyncMethod must start that
            // operation.
            this.PtzDeletePatternCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // One-shot receiver that unhooks PtzDeletePatternCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzDeletePatternCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzGetNumberOfSupportedPattern with typed args handed unchanged to
        /// callCompletedDelegate on success.
        /// </summary>
        public ITask PtzGetNumberOfSupportedPatternCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzGetNumberOfSupportedPatternCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzGetNumberOfSupportedPatternCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // The caller's delegate reads the reply; an exception it throws is sent to
                    // HandleServiceException.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzGetNumberOfSupportedPatternCompleted before the request starts.
            this.PtzGetNumberOfSupportedPatternCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzGetNumberOfSupportedPatternCompleted handler after the post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGetNumberOfSupportedPatternCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzStartRecordingPattern; completion is AsyncCompletedEventArgs with no payload.
        /// </summary>
        public ITask PtzStartRecordingPatternCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver whether or not the request faulted.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzStartRecordingPatternCompleted ahead of starting.
            this.PtzStartRecordingPatternCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzStartRecordingPatternCompleted after the single post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzStartRecordingPatternCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzStopRecordingPattern with the same structure as PtzStartRecordingPatternCcr, on
        /// its own Completed event.
        /// </summary>
        public ITask PtzStopRecordingPatternCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Success notification only; a reply with Error goes to the fault handler.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzStopRecordingPatternCompleted before callSetValueAsyncMethod runs.
            this.PtzStopRecordingPatternCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzStopRecordingPatternCompleted handler when the receiver fires.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzStopRecordingPatternCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzRunPattern with AsyncCompletedEventArgs and the shared error handling.
        /// </summary>
        public ITask PtzRunPatternCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted after success or fault handling so the caller resumes either way.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzRunPatternCompleted ahead of the request.
            this.PtzRunPatternCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // One-shot receiver that unhooks PtzRunPatternCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzRunPatternCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzStopPattern with AsyncCompletedEventArgs; callSetValueAsyncMethod must start
        /// PtzStopPattern for the port to be posted.
        /// </summary>
        public ITask PtzStopPatternCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Reached only when the reply's Error is null.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzStopPatternCompleted before starting.
            this.PtzStopPatternCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzStopPatternCompleted after consuming the post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzStopPatternCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzGetNumberOfSupportedAuxiliaries with typed args passed through to
        /// callCompletedDelegate on success.
        /// </summary>
        public ITask PtzGetNumberOfSupportedAuxiliariesCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<PtzGetNumberOfSupportedAuxiliariesCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<PtzGetNumberOfSupportedAuxiliariesCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver on both the success and the fault path.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzGetNumberOfSupportedAuxiliariesCompleted before the request starts.
            this.PtzGetNumberOfSupportedAuxiliariesCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzGetNumberOfSupportedAuxiliariesCompleted handler after the single
            // post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzGetNumberOfSupportedAuxiliariesCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzSetAuxiliary with AsyncCompletedEventArgs; the delegate call signals success.
        /// </summary>
        public ITask PtzSetAuxiliaryCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Runs only for a reply without Error.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzSetAuxiliaryCompleted ahead of the request.
            this.PtzSetAuxiliaryCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzSetAuxiliaryCompleted once the receiver fires.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzSetAuxiliaryCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzClearAuxiliary with the same structure as PtzSetAuxiliaryCcr, on its own
        /// Completed event.
        /// </summary>
        public ITask PtzClearAuxiliaryCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted after either path, so a faulted request still completes the caller's
                // task.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzClearAuxiliaryCompleted before callSetValueAsyncMethod runs.
            this.PtzClearAuxiliaryCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // One-shot receiver that unhooks PtzClearAuxiliaryCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzClearAuxiliaryCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzMoveToHomePosition with AsyncCompletedEventArgs and the shared fault routing.
        /// </summary>
        public ITask PtzMoveToHomePositionCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Success path; errors were diverted to HandleServiceException above.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to PtzMoveToHomePositionCompleted before starting.
            this.PtzMoveToHomePositionCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the PtzMoveToHomePositionCompleted handler after the post.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzMoveToHomePositionCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Wraps PtzFlip180Degrees with AsyncCompletedEventArgs; callSetValueAsyncMethod must start
        /// that operation.
        /// </summary>
        public ITask PtzFlip180DegreesCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver after success or fault handling.
                taskCompletionPort.Post(null);
            };
            // Attached to PtzFlip180DegreesCompleted ahead of the request.
            this.PtzFlip180DegreesCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/",
                        loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches PtzFlip180DegreesCompleted when the receiver runs.
            return Arbiter.Receive(false, taskCompletionPort, x => { this.PtzFlip180DegreesCompleted -= localCallbackForPort; });
        }

        /// <summary>
        /// Takes no callSetValueAsyncMethod: PingAsync is started here with no arguments, and
        /// completion is AsyncCompletedEventArgs, so a successful ping shows up only as
        /// callCompletedDelegate being called.
        /// </summary>
        public ITask PingCcr(ResponseMsg responseMsg, LoginInfo loginInfo, EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted on both paths, so a failed ping still resumes the caller after
                // responseMsg has been handled.
                taskCompletionPort.Post(null);
            };
            // Subscribed to PingCompleted before PingAsync is called, in either branch.
            this.PingCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    // PingAsync is called inside the scope, after the header is added, so the ping
                    // carries the SessionKey header when a session exists.
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); this.PingAsync();
                }
            }
            else
                this.PingAsync();
            // Detaches the PingCompleted handler after the single post.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.PingCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Starts GetEncryptionKeyAsync itself with no arguments and hands the typed
        /// GetEncryptionKeyCompletedEventArgs to callCompletedDelegate when Error is null.
        /// </summary>
        public ITask GetEncryptionKeyCcr(ResponseMsg responseMsg, LoginInfo loginInfo,
            EventHandler<GetEncryptionKeyCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<GetEncryptionKeyCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // The wrapper does not read the reply; any data it carries reaches the caller
                    // only through these args.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Attached to GetEncryptionKeyCompleted before the request starts.
            this.GetEncryptionKeyCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    // Started inside the scope so that, when a session ID exists, the request
                    // carries the SessionKey header.
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); this.GetEncryptionKeyAsync();
                }
            }
            else
                this.GetEncryptionKeyAsync();
            // One-shot receiver that unhooks GetEncryptionKeyCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.GetEncryptionKeyCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps Login through callSetValueAsyncMethod with typed LoginCompletedEventArgs; the
        /// caller's delegate reads whatever the reply contains.
        /// </summary>
        public ITask LoginCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<LoginCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<LoginCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    // Reached only for a login reply with no Error; a rejected or failed login
                    // goes to HandleServiceException with responseMsg.
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                taskCompletionPort.Post(null);
            };
            // Subscribed to LoginCompleted before callSetValueAsyncMethod starts the login.
            this.LoginCompleted += localCallbackForPort;

            // The header rule holds for login too: if loginInfo already has a non-empty SessionID,
            // the login request is sent with that SessionKey header; otherwise it goes out without
            // one.
            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Removes the LoginCompleted handler after the single post.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.LoginCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps GetCameraBasicInfo with typed args passed unchanged to callCompletedDelegate on
        /// success.
        /// </summary>
        public ITask GetCameraBasicInfoCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<GetCameraBasicInfoCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<GetCameraBasicInfoCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Releases the receiver on both the success and the fault path.
                taskCompletionPort.Post(null);
            };
            // Attached to GetCameraBasicInfoCompleted ahead of the request.
            this.GetCameraBasicInfoCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // Detaches GetCameraBasicInfoCompleted when the receiver fires.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.GetCameraBasicInfoCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Wraps GetCameraStatus with typed GetCameraStatusCompletedEventArgs, delivered to
        /// callCompletedDelegate when Error is null.
        /// </summary>
        public ITask GetCameraStatusCcr(ResponseMsg responseMsg, LoginInfo loginInfo, CallAsyncMethodHandler callSetValueAsyncMethod,
            EventHandler<GetCameraStatusCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            EventHandler<GetCameraStatusCompletedEventArgs> localCallbackForPort = (sender, args) =>
            {
                try
                {
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }
                    callCompletedDelegate(this, args);
                }
                catch (Exception ex)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, ex);
                }
                // Posted after either path so the caller's task always resumes once the fault
                // handler returns.
                taskCompletionPort.Post(null);
            };
            // Subscribed to GetCameraStatusCompleted before callSetValueAsyncMethod runs.
            this.GetCameraStatusCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); callSetValueAsyncMethod(this);
                }
            }
            else
                callSetValueAsyncMethod(this);
            // One-shot receiver that unhooks GetCameraStatusCompleted.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.GetCameraStatusCompleted -= localCallbackForPort;});
        }

        /// <summary>
        /// Relies on the base client's parameterless constructor for its binding and endpoint.
        /// </summary>
        public ServiceClientCcr() { }

        /// <summary>
        /// Starts LogoutAsync itself and, unlike every other wrapper here, has no try/catch and no
        /// Error check around the completion callback.
        /// </summary>
        public ITask LogoutCcr(ResponseMsg responseMsg, LoginInfo loginInfo, EventHandler<AsyncCompletedEventArgs> callCompletedDelegate)
        {
            Port<EmptyValue> taskCompletionPort = new Port<EmptyValue>();

            // This handler has no fault routing: args reach callCompletedDelegate whether or not
            // Error is set, so the caller's delegate must check Error itself.
            EventHandler<AsyncCompletedEventArgs> localCallbackForPort = (sender, args) => { 
                // Called before the post; if the delegate throws, the post below is skipped and
                // the receiver never fires, leaving this handler attached to LogoutCompleted.
                callCompletedDelegate(this, args); 
                // Reached only after callCompletedDelegate returns normally.
                taskCompletionPort.Post(null); 
            };
            // Attached to LogoutCompleted before LogoutAsync is called in either branch.
            this.LogoutCompleted += localCallbackForPort;

            if (loginInfo != null && !string.IsNullOrEmpty(loginInfo.SessionID))
            {
                using (new OperationContextScope(this.InnerChannel))
                {
                    MessageHeader newHeader = MessageHeader.CreateHeader("SessionKey", "http://schemas.syravex.com/2010/04/12/NextivaWS/", loginInfo.SessionID);
                    // LogoutAsync runs inside the scope after the header is added, so the logout
                    // request names the session ID from loginInfo.
                    OperationContext.Current.OutgoingMessageHeaders.Add(newHeader); this.LogoutAsync();
                }
            }
            else
                this.LogoutAsync();
            // Detaches the LogoutCompleted handler once the single post is received.
            return Arbiter.Receive(false, taskCompletionPort, x => {this.LogoutCompleted -= localCallbackForPort;});
        }
    }
}
