using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Microsoft.Ccr.Core;

using UnitDriverBase;

using OnSSIUnitDriver.OnSSIServiceReference;

namespace OnSSIService
{
    /// <summary>
    /// Ccr extension for the ChannelServiceClient class.
    /// </summary>
    public class ChannelServiceClientCcr : ChannelServiceClient
    {
        /// <summary>
        /// Initializes and instance of the <see cref="ChannelServiceClientCcr"/> class
        /// </summary>
        /// <param name="binding">The <see cref="Binding"/> to use to communicate with the server.</param>
        /// <param name="endPoint">The <see cref="EndpointAddress"/> specifying the server to which to connect</param>
        public ChannelServiceClientCcr(Binding binding, EndpointAddress endPoint)
            : base(binding, endPoint)
        {
        }

        /// <summary>
        /// Calls the Login service operation asynchronously using the CCR
        /// </summary>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> to which to post any completion information.</param>
        /// <param name="callSetValueAsyncMethod">A <see cref="CallAsyncMethodHandler"/> which will call method asynchronously and set the state of the calling instance.</param>
        /// <param name="callCompletedDelegate">An <see cref="EventHandler{LoginCompletedEventArgs}"/> which contains the delegate which will be invoke when the Login async has completed.</param>
        /// <returns>An <see cref="ITask"/> that is signaled when the method completes.</returns>
        public ITask LoginCcr(ResponseMsg responseMsg, CallAsyncMethodHandler callSetValueAsyncMethod, EventHandler<LoginCompletedEventArgs> callCompletedDelegate)
        {
            // Signalled once per call, after the completion handler has run, so that the receiver
            // below can unhook the handler.
            Port<EmptyValue> donePort = new Port<EmptyValue>();
            // This handler is attached to an event that every Login call on this client shares. It
            // is removed after one completion so a later call's completion does not run it again.
            EventHandler<LoginCompletedEventArgs> localCallbackForPort = delegate (object sender, LoginCompletedEventArgs args)
            {
                // Errors from the service and exceptions thrown by callCompletedDelegate both go
                // to HandleServiceException, so responseMsg gets a status in either case.
                try
                {
                    // Check for errors
                    if (args.Error != null)
                    {
                        // Sends a completed call that carries an error through the same catch
                        // block as a failing callback, so there is only one error path.
                        throw args.Error;
                    }

                    // Call the callback with the current state of the calling instance.
                    callCompletedDelegate(this, args);
                }
                catch (Exception e)
                {
                    // Handle any errors
                    SoapFaultHelper.HandleServiceException(responseMsg, e);
                }

                // This sits outside the try, so it is posted on success and after a handled error
                // alike. Without it the receiver never fires and the handler stays attached.
                donePort.Post(null);
            };

            // Hookup for the completion event
            LoginCompleted += localCallbackForPort;

            // Call the asynchronous method
            callSetValueAsyncMethod(this);

            // On completion of the async method revert the local delegates back to the original
            return Arbiter.Receive<EmptyValue>(false, donePort, delegate(EmptyValue x)
                {
                    // Receive with persist set to false fires for one message only. As a CCR
                    // receiver, it runs only after the returned task has been activated on a
                    // dispatcher queue.
                    LoginCompleted -= localCallbackForPort;
                });
        }

        /// <summary>
        /// Calls the Logout service operation asynchronously using the CCR
        /// </summary>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> to which to post any completion information.</param>
        /// <param name="callSetValueAsyncMethod">A <see cref="CallAsyncMethodHandler"/> which will call method asynchronously and set the state of the calling instance.</param>
        /// <param name="callCompletedDelegate">An <see cref="EventHandler{LogoutCompletedEventArgs}"/> which contains the delegate which will be invoke when the Logout async has completed.</param>
        /// <returns>An <see cref="ITask"/> that is signaled when the method completes.</returns>
        public ITask LogoutCcr(ResponseMsg responseMsg, CallAsyncMethodHandler callSetValueAsyncMethod, EventHandler<LogoutCompletedEventArgs> callCompletedDelegate)
        {
            // Same pattern as LoginCcr. The handler is attached before the call starts so that a
            // fast completion is not missed.
            Port<EmptyValue> donePort = new Port<EmptyValue>();
            // callSetValueAsyncMethod must start LogoutAsync on this client. Any other operation
            // never raises LogoutCompleted, so donePort is never posted.
            EventHandler<LogoutCompletedEventArgs> localCallbackForPort = delegate (object sender, LogoutCompletedEventArgs args)
            {
                try
                {
                    // Check for errors
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }

                    // Call the callback with the current state of the calling instance.
                    callCompletedDelegate(this, args);
                }
                catch (Exception e)
                {
                    // Handle any errors
                    SoapFaultHelper.HandleServiceException(responseMsg, e);
                }

                // This runs after both success and a handled error, so the unhook below always
                // gets its message.
                donePort.Post(null);
            };

            // Hookup for the completion event
            LogoutCompleted += localCallbackForPort;

            // Call the asynchronous method
            callSetValueAsyncMethod(this);

            // On completion of the async method revert the local delegates back to the original
            return Arbiter.Receive<EmptyValue>(false, donePort, delegate(EmptyValue x)
                {
                    // Detaches this call's handler so the next Logout on the same client reports
                    // only once.
                    LogoutCompleted -= localCallbackForPort;
                });
        }

        /// <summary>
        /// Calls the Heartbeat service operation asynchronously using the CCR
        /// </summary>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> to which to post any completion information.</param>
        /// <param name="callSetValueAsyncMethod">A <see cref="CallAsyncMethodHandler"/> which will call method asynchronously and set the state of the calling instance.</param>
        /// <param name="callCompletedDelegate">An <see cref="EventHandler{HeartbeatCompletedEventArgs}"/> which contains the delegate which will be invoke when the Heartbeat async has completed.</param>
        /// <returns>An <see cref="ITask"/> that is signaled when the method completes.</returns>
        public ITask HeartbeatCcr(ResponseMsg responseMsg, CallAsyncMethodHandler callSetValueAsyncMethod, EventHandler<HeartbeatCompletedEventArgs> callCompletedDelegate)
        {
            // Same pattern as LoginCcr, applied to Heartbeat.
            Port<EmptyValue> donePort = new Port<EmptyValue>();
            // callSetValueAsyncMethod must start HeartbeatAsync. Otherwise this handler is never
            // raised and the returned task never completes.
            EventHandler<HeartbeatCompletedEventArgs> localCallbackForPort = delegate (object sender, HeartbeatCompletedEventArgs args)
            {
                try
                {
                    // Check for errors
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }

                    // Call the callback with the current state of the calling instance.
                    callCompletedDelegate(this, args);
                }
                catch (Exception e)
                {
                    // Handle any errors
                    SoapFaultHelper.HandleServiceException(responseMsg, e);
                }

                // This is posted whether the call succeeded or failed, so the handler is always
                // detached.
                donePort.Post(null);
            };

            // Hookup for the completion event
            HeartbeatCompleted += localCallbackForPort;

            // Call the asynchronous method
            callSetValueAsyncMethod(this);

            // On completion of the async method revert the local delegates back to the original
            return Arbiter.Receive<EmptyValue>(false, donePort, delegate(EmptyValue x)
            {
                // Removes the handler after its one completion so repeated heartbeats on the same
                // client do not pile up handlers.
                HeartbeatCompleted -= localCallbackForPort;
            });
        }

        /// <summary>
        /// Calls the GetChannels service operation asynchronously using the CCR
        /// </summary>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> to which to post any completion information.</param>
        /// <param name="callSetValueAsyncMethod">A <see cref="CallAsyncMethodHandler"/> which will call method asynchronously and set the state of the calling instance.</param>
        /// <param name="callCompletedDelegate">An <see cref="EventHandler{GetChannelsCompletedEventArgs}"/> which contains the delegate which will be invoke when the GetChannels async has completed.</param>
        /// <returns>An <see cref="ITask"/> that is signaled when the method completes.</returns>
        public ITask GetChannelsCcr(ResponseMsg responseMsg, CallAsyncMethodHandler callSetValueAsyncMethod, EventHandler<GetChannelsCompletedEventArgs> callCompletedDelegate)
        {
            // Same pattern as LoginCcr, applied to GetChannels.
            Port<EmptyValue> donePort = new Port<EmptyValue>();
            // callSetValueAsyncMethod must start GetChannelsAsync. Its result reaches
            // callCompletedDelegate only when args.Error is null.
            EventHandler<GetChannelsCompletedEventArgs> localCallbackForPort = delegate (object sender, GetChannelsCompletedEventArgs args)
            {
                try
                {
                    // Check for errors
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }

                    // Call the callback with the current state of the calling instance.
                    callCompletedDelegate(this, args);
                }
                catch (Exception e)
                {
                    // Handle any errors
                    SoapFaultHelper.HandleServiceException(responseMsg, e);
                }

                // This is posted on every completion so the receiver below always runs.
                donePort.Post(null);
            };

            // Hookup for the completion event
            GetChannelsCompleted += localCallbackForPort;

            // Call the asynchronous method
            callSetValueAsyncMethod(this);

            // On completion of the async method revert the local delegates back to the original
            return Arbiter.Receive<EmptyValue>(false, donePort, delegate(EmptyValue x)
            {
                // Detaches this call's handler once it has completed.
                GetChannelsCompleted -= localCallbackForPort;
            });
        }

        /// <summary>
        /// Calls the SubscribeChannel service operation asynchronously using the CCR
        /// </summary>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> to which to post any completion information.</param>
        /// <param name="callSetValueAsyncMethod">A <see cref="CallAsyncMethodHandler"/> which will call method asynchronously and set the state of the calling instance.</param>
        /// <param name="callCompletedDelegate">An <see cref="EventHandler{SubscribeChannelCompletedEventArgs}"/> which contains the delegate which will be invoke when the SubscribeChannel async has completed.</param>
        /// <returns>An <see cref="ITask"/> that is signaled when the method completes.</returns>
        public ITask SubscribeChannelCcr(ResponseMsg responseMsg, CallAsyncMethodHandler callSetValueAsyncMethod, EventHandler<SubscribeChannelCompletedEventArgs> callCompletedDelegate)
        {
            // Same pattern as LoginCcr, applied to SubscribeChannel.
            Port<EmptyValue> donePort = new Port<EmptyValue>();
            // callSetValueAsyncMethod must start SubscribeChannelAsync on this client. No other
            // operation raises SubscribeChannelCompleted.
            EventHandler<SubscribeChannelCompletedEventArgs> localCallbackForPort = delegate (object sender, SubscribeChannelCompletedEventArgs args)
            {
                try
                {
                    // Check for errors
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }

                    // Call the callback with the current state of the calling instance.
                    callCompletedDelegate(this, args);
                }
                catch (Exception e)
                {
                    // Handle any errors
                    SoapFaultHelper.HandleServiceException(responseMsg, e);
                }

                // This is posted whether the call succeeded or failed, so the unhook always runs.
                donePort.Post(null);
            };

            // Hookup for the completion event
            SubscribeChannelCompleted += localCallbackForPort;

            // Call the asynchronous method
            callSetValueAsyncMethod(this);

            // On completion of the async method revert the local delegates back to the original
            return Arbiter.Receive<EmptyValue>(false, donePort, delegate(EmptyValue x)
            {
                // Removes this call's handler after its single completion.
                SubscribeChannelCompleted -= localCallbackForPort;
            });
        }

        /// <summary>
        /// Calls the UnsubscribeChannel service operation asynchronously using the CCR
        /// </summary>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> to which to post any completion information.</param>
        /// <param name="callSetValueAsyncMethod">A <see cref="CallAsyncMethodHandler"/> which will call method asynchronously and set the state of the calling instance.</param>
        /// <param name="callCompletedDelegate">An <see cref="EventHandler{UnsubscribeChannelCompletedEventArgs}"/> which contains the delegate which will be invoke when the UnsubscribeChannel async has completed.</param>
        /// <returns>An <see cref="ITask"/> that is signaled when the method completes.</returns>
        public ITask UnsubscribeChannelCcr(ResponseMsg responseMsg, CallAsyncMethodHandler callSetValueAsyncMethod, EventHandler<UnsubscribeChannelCompletedEventArgs> callCompletedDelegate)
        {
            // Same pattern as LoginCcr, applied to UnsubscribeChannel.
            Port<EmptyValue> donePort = new Port<EmptyValue>();
            // callSetValueAsyncMethod must start UnsubscribeChannelAsync. Otherwise donePort is
            // never posted.
            EventHandler<UnsubscribeChannelCompletedEventArgs> localCallbackForPort = delegate (object sender, UnsubscribeChannelCompletedEventArgs args)
            {
                try
                {
                    // Check for errors
                    if (args.Error != null)
                    {
                        throw args.Error;
                    }

                    // Call the callback with the current state of the calling instance.
                    callCompletedDelegate(this, args);
                }
                catch (Exception e)
                {
                    // Handle any errors
                    SoapFaultHelper.HandleServiceException(responseMsg, e);
                }

                // This is posted on every completion so the handler is detached in all cases.
                donePort.Post(null);
            };

            // Hookup for the completion event
            UnsubscribeChannelCompleted += localCallbackForPort;

            // Call the asynchronous method
            callSetValueAsyncMethod(this);

            // On completion of the async method revert the local delegates back to the original
            return Arbiter.Receive<EmptyValue>(false, donePort, delegate(EmptyValue x)
            {
                // Detaches this call's handler so that later unsubscribes on the same client do
                // not invoke it.
                UnsubscribeChannelCompleted -= localCallbackForPort;
            });
        }
    }
}
