/*
 * Runs each service operation as a CCR task. Each public method builds a fresh client through the
 * base class and hands its Ccr wrapper three things: the response message, a starter callback that
 * issues the client's event-based async call, and a completion callback that reads the result.
 * Login stores the shared SessionToken, which Logout, GetChannelList and KeepAlive send later;
 * SubscribeChannel and UnsubscribeChannel send only the channel request. If building the client or
 * the task throws, the client is aborted and the exception is recorded on responseMsg. A task that
 * does nothing is then returned, so the caller always gets a task to schedule.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using OnSSIUnitDriver.OnSSIServiceReference;
using OnSSIService;
using UnitDriverBase;
using UnitDriverCommon;

namespace OnSSIUnitDriver.Communication
{
    /// <summary>
    /// Reply strings are compared to "Ok" ignoring case. Any other value is written to responseMsg
    /// as an UnknownError, but the callback still receives the data.
    /// </summary>
    public class OnSSIClientAsync : OnSSIClientBase
    {
        public delegate void GetChannelListDelegate(List<ChannelData> channels);
        public delegate void SubscribeChannelDelegate(SubscribeChannelResponse response);

        /// <summary>
        /// The base constructor gets the binding, and the service address is kept on the base class
        /// for BuildClient to use.
        /// </summary>
        public OnSSIClientAsync(Binding onSSIbinding, Uri serviceUri) : base(onSSIbinding)
        {
            OnSSIServiceUri = serviceUri; 
        }

        /// <summary>
        /// The iterator ends without yielding anything. Wrapped in SafeIterativeTask, it is the
        /// fallback each method returns after catching an exception.
        /// </summary>
        private IEnumerator<ITask> EmptyHandler()
        {
            yield break; 
        }

        public ITask Login(ResponseMsg responseMsg, ConnectParams connectParams)
        {
            ChannelServiceClientCcr client = null; 

            try
            {
                // The returned task is created here and run later by the caller, so the client
                // is left open when the method returns.
                client = BuildClient();
                {
                    // Credentials are built once, outside the starter callback, so the lambda
                    // captures a ready request.
                    LoginRequest credentials = BuildLoginRequest(connectParams);

                    return client.LoginCcr(responseMsg,
                        delegate(object sender) { client.LoginAsync(credentials); },
                        delegate(object sender, LoginCompletedEventArgs args)
                        {
                            // A null Result sets no error here and leaves the session token empty.
                            if (args.Result != null)
                            {
                                // For example, a reply of "OK" or "ok" passes. A reply of "Denied"
                                // records "OnSSI: Response was: Denied".
                                if (String.Compare(args.Result.Response, "Ok", StringComparison.InvariantCultureIgnoreCase) != 0)
                                    responseMsg.SetErrorInfo(StatusCode.UnknownError, String.Format("OnSSI: Response was: {0}", args.Result.Response));
                            }
                            // The token is stored even when the reply was not "Ok". Later calls
                            // then send whatever the server returned.
                            SessionToken = (args.Result != null) ? args.Result.SessionToken : String.Empty;
                        });
                }
            }
            catch (Exception e)
            {
                // The client is still null if BuildClient itself threw, so only a client that was
                // actually created is aborted.
                if (client != null)
                    client.Abort();
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                responseMsg.Exception = e;
            }

            // This line is reached only through the catch block, because the try block always
            // returns.
            return new SafeIterativeTask(EmptyHandler);
        }

        /// <summary>
        /// The completion handler is empty, so the logout reply is not checked and SessionToken is
        /// not cleared.
        /// </summary>
        public ITask Logout(ResponseMsg responseMsg)
        {
            ChannelServiceClientCcr client = null;

            try
            {
                client = BuildClient();
                {
                    return client.LogoutCcr(responseMsg,
                        delegate(object sender) { client.LogoutAsync(SessionToken);},
                        delegate(object sender, LogoutCompletedEventArgs args)
                            {
                            });
                }
            }
            catch (Exception e)
            {
                if (client != null)
                    client.Abort();
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                responseMsg.Exception = e;
            }

            return new SafeIterativeTask(EmptyHandler);
        }

        /// <summary>
        /// The channel list is delivered only through returnChannelList, since the method itself
        /// returns the task.
        /// </summary>
        public ITask GetChannelList(ResponseMsg responseMsg, GetChannelListDelegate returnChannelList)
        {
            ChannelServiceClientCcr client = null;

            try
            {
                client = BuildClient();
                {
                    return client.GetChannelsCcr(responseMsg,
                        delegate(object sender) { client.GetChannelsAsync(SessionToken); },
                        delegate(object sender, GetChannelsCompletedEventArgs args)
                        {
                            // Without a callback, the reply is not inspected at all, so a non-"Ok"
                            // response sets no error on responseMsg.
                            if (returnChannelList != null)
                            {
                                if (args.Result != null)
                                {
                                    if (String.Compare(args.Result.Response, "Ok", StringComparison.InvariantCultureIgnoreCase) != 0)
                                        responseMsg.SetErrorInfo(StatusCode.UnknownError, String.Format("OnSSI: Response was: {0}", args.Result.Response));
                                }
                                // A null Result reaches the callback as a null list. Callers must
                                // handle null as well as an empty list.
                                returnChannelList((args.Result != null) ? args.Result.Channels : null);
                            }
                        });
                }
            }
            catch (Exception e)
            {
                if (client != null)
                    client.Abort();
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                responseMsg.Exception = e;
            }

            return new SafeIterativeTask(EmptyHandler);
        }

        /// <summary>
        /// Unlike the token-based calls, the request object is passed to the service unchanged.
        /// </summary>
        public ITask SubscribeChannel(ResponseMsg responseMsg, ChannelRequest channelRequest, SubscribeChannelDelegate returnResponseDelegate)
        {
            ChannelServiceClientCcr client = null;

            try
            {
                client = BuildClient();
                {
                    return client.SubscribeChannelCcr(responseMsg,
                        delegate(object sender) { client.SubscribeChannelAsync(channelRequest); },
                        delegate(object sender, SubscribeChannelCompletedEventArgs args)
                        {
                            if (returnResponseDelegate != null)
                            {
                                if (args.Result != null)
                                {
                                    if (String.Compare(args.Result.Response, "Ok", StringComparison.InvariantCultureIgnoreCase) != 0)
                                        responseMsg.SetErrorInfo(StatusCode.UnknownError, String.Format("OnSSI: Response was: {0}", args.Result.Response));
                                }
                                // The raw response is forwarded even when it is null or not "Ok",
                                // so the receiver should check responseMsg for the error.
                                returnResponseDelegate(args.Result);
                            }
                        });
                }
            }
            catch (Exception e)
            {
                if (client != null)
                    client.Abort();
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                responseMsg.Exception = e;
            }

            return new SafeIterativeTask(EmptyHandler);
        }

        /// <summary>
        /// The empty completion handler ignores the unsubscribe reply entirely.
        /// </summary>
        public ITask UnsubscribeChannel(ResponseMsg responseMsg, ChannelRequest channelRequest)
        {
            ChannelServiceClientCcr client = null;

            try
            {
                client = BuildClient();
                {
                    return client.UnsubscribeChannelCcr(responseMsg,
                        delegate(object sender) { client.UnsubscribeChannelAsync(channelRequest); },
                        delegate(object sender, UnsubscribeChannelCompletedEventArgs args)
                        {
                        });
                }
            }
            catch (Exception e)
            {
                if (client != null)
                    client.Abort();
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                responseMsg.Exception = e;
            }

            return new SafeIterativeTask(EmptyHandler);
        }

        /// <summary>
        /// It sends the current SessionToken as a heartbeat. The reply is discarded, so only
        /// exceptions caught while building the task reach responseMsg.
        /// </summary>
        public ITask KeepAlive(ResponseMsg responseMsg)
        {
            ChannelServiceClientCcr client = null;

            try
            {
                client = BuildClient();
                {
                    return client.HeartbeatCcr(responseMsg,
                        delegate(object sender) { client.HeartbeatAsync(SessionToken); },
                        delegate(object sender, HeartbeatCompletedEventArgs args)
                        {
                        });
                }
            }
            catch (Exception e)
            {
                if (client != null)
                    client.Abort();
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
                responseMsg.Exception = e;
            }

            return new SafeIterativeTask(EmptyHandler);
        }
    }
}
