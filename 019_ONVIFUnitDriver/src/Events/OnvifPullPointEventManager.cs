/*
 * Keeps one pull-point event subscription alive for a single unit, with every step running as a
 * CCR iterator on the shared dispatcher queue. AddSubscription creates the subscription, records
 * its address and the reference-parameter headers, and builds the pull-point client;
 * StartReceivingEvents needs that client and exits at once without it. Once started,
 * PullNotifications pulls batches in a loop, hands them to the unit, starts a renew when the
 * remaining lifetime gets short, and recreates the subscription after a non-timeout failure.
 * RemoveSubscription and Dispose stop the loop by clearing the stored address or setting the
 * disposed flag, which the loop checks before each pull.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Event;
using ONVIFCommunicationLayer.ServiceWrappers;
using OASIS = OnvifServicesSoap.OnvifServiceReferencesSoap;
using UnitDriverBase;
using UnitDriverCommon;
using ONVIF = OnvifServicesLatest;

namespace ONVIFUnitDriver.Events
{
    #region Pull Point Event Subscription Manager
    /// <summary>
    /// The iterators below share the subscription address, the client and the renew flags, so a
    /// change made by one of them shows up in the others at their next step.
    /// </summary>
    public class OnvifPullPointEventManager : IDisposable, ICustomHeaderElements
    {
        #region Private Constants
        private const uint ConnectionKillDelay = 5;
        /// <summary>
        /// NOTE: the X300 and X-ACM16 have a limit of response size. Larger responses times out and creates a connection issue. 
        /// Current results for X-ACM16. 15 events works consistently. 16 events cause the camera to timeout with 10 sec. timeout.
        /// </summary>
        private const int MaxMessagesPerResponse = 5;
        /// <summary>
        /// Seconds. When a pull response reports less lifetime than this, a renew is started; for
        /// example, a termination time 50 seconds after the camera's current time triggers one.
        /// </summary>
        private const uint MinimumExpiryTime = 60;
        /// <summary>
        /// Seconds the camera may hold a pull open, sent as "PT15S".
        /// </summary>
        private const uint PullRequestTimeout = 15;
        /// <summary>
        /// Seconds requested as the subscription lifetime, both when it is created and on each
        /// renew, sent as "PT120S".
        /// </summary>
        private const uint TerminationDelay = 120;

        /// <summary>
        /// Once a renew has been marked as sent, another one is only allowed after this much time
        /// has passed.
        /// </summary>
        private readonly TimeSpan ExpireRenewRequest = new TimeSpan(0, 5, 0);

        /// <summary>
        /// Keyed by SOAP action. AddSubscription fills it with the subscription's
        /// reference-parameter headers, and the clients built with this object as their last
        /// argument can read it through ActionToHeaderElementsDict.
        /// </summary>
        private readonly Dictionary<string, List<MessageHeader>> m_actionToHeaderElementsDict = new Dictionary<string, List<MessageHeader>>();

        private const string PullRequestAction = @"http://www.onvif.org/ver10/events/wsdl/PullPointSubscription/PullMessagesRequest";
        private const string SetSynchronizationPointAction = @"http://www.onvif.org/ver10/events/wsdl/PullPointSubscription/SetSynchronizationPointRequest";
        private const string RenewRequestAction = @"http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/RenewRequest";
        private const string UnsubscribeRequestAction = @"http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/UnsubscribeRequest";
        #endregion

        #region Private Members
        private OnvifConnectParams m_connectParams;

        private DispatcherQueue m_dispatcherQueue;
        private string m_eventServiceAddress;
        /// <summary>
        /// Makes sure only one subscription rebuild happens per run of failed pulls. It starts true
        /// so that the first failure can trigger a rebuild.
        /// </summary>
        private bool m_lastPullWasSuccessful;
        PullPointSubscriptionClientCcr m_pullPointClient;
        /// <summary>
        /// Set when a renew is started and cleared when RenewSubscription finishes. Together with
        /// m_lastRenewSentTime, it keeps each short-lifetime pull from starting another renew.
        /// </summary>
        private bool m_sentRenew;
        /// <summary>
        /// Subscription manager address. Null or empty means there is no subscription, and this
        /// ends the pull loop.
        /// </summary>
        private string m_subscriptionReference;
        private OnvifUnit m_unit;
        private Guid m_unitGuid;
        private DateTime m_lastRenewSentTime;
        #endregion

        #region Public Properties
        public Dictionary<string, List<MessageHeader>> ActionToHeaderElementsDict
        {
            get { return m_actionToHeaderElementsDict; }
        }
        #endregion

        #region Construction / Destruction / Dispose / Finalize
        public OnvifPullPointEventManager(OnvifUnit unit, Guid unitGuid, DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams,
            string eventServiceAddress)
        {
            m_unit = unit;
            m_unitGuid = unitGuid;
            m_dispatcherQueue = dispatcherQueue;
            m_connectParams = connectParams;
            m_eventServiceAddress = eventServiceAddress;

            // Once we have an error, we will stop receiving events and try to create a subscription manually. 
            // This will allow is to retry if we will get an exception a few time 
            // We dont retry if inside the pull operation. 
            m_lastPullWasSuccessful = true;
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        private bool m_disposed;

        /// <summary>
        /// The disposed flag is set even on a repeated call. PullNotifications reads it before each
        /// pull, so disposing ends the loop after the pull that is in progress.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_pullPointClient != null)
                    {
                        m_pullPointClient.Dispose();
                    }
                }
            }
            m_disposed = true;
        }
        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the subscription. Failures are recorded in responseMsg rather than thrown, and
        /// on return m_subscriptionReference is non-null only if a usable address was received.
        /// </summary>
        public IEnumerator<ITask> AddSubscription(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "AddSubscription: Entry.");
            // Cleared first so that any failure path leaves no stale address for the pull loop to
            // use.
            m_subscriptionReference = null;
            ONVIF.Event.CreatePullPointSubscriptionResponse subscriptionResponse = null;

            // Gives fault handling an object to write to. A caller that passes null therefore
            // never sees the error status.
            if (responseMsg == null)
                responseMsg = new ResponseMsg();

            #region ConnectToSubscription
            // First attempt, with the client's last constructor argument set to true. A fault is
            // written into responseMsg, and subscriptionResponse stays null.
            using (var eventPortClient = new EventPortTypeClientCcr(m_dispatcherQueue, m_connectParams, m_eventServiceAddress, null, true))
            {
                yield return Arbiter.Choice(eventPortClient.CreatePullPointSubscriptionCcr(new ONVIF.Event.CreatePullPointSubscription() { InitialTerminationTime = OnvifEventHelpers.CreateRelativeTimeSpanFromSeconds(TerminationDelay) }),
                    delegate(ONVIF.Event.CreatePullPointSubscriptionResponse response)
                    {
                        subscriptionResponse = response;
                    },
                    delegate(Exception exception)
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);                       
                    });
            }

            // Workaround for Axis
            if (!responseMsg.IsOk())
            {
                // Second attempt, made only after the first one failed, with that constructor
                // argument set to false.
                using (var eventPortClient = new EventPortTypeClientCcr(m_dispatcherQueue, m_connectParams, m_eventServiceAddress, null, false))
                {
                    // Clears the first attempt's fault, so that responseMsg shows only the outcome
                    // of this retry.
                    responseMsg.ResetToOkStatus();

                    yield return Arbiter.Choice(eventPortClient.CreatePullPointSubscriptionCcr(new ONVIF.Event.CreatePullPointSubscription() { InitialTerminationTime = OnvifEventHelpers.CreateRelativeTimeSpanFromSeconds(TerminationDelay) }),
                        delegate(ONVIF.Event.CreatePullPointSubscriptionResponse response)
                        {
                            subscriptionResponse = response;
                        },
                        delegate(Exception exception)
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });
                }
            }

            #endregion

            // Still null if both attempts failed. In that case responseMsg already holds the fault
            // from the second attempt.
            if (subscriptionResponse != null)
            {
                // The helper returns null unless the address is present, well formed and uses the
                // http scheme.
                Uri uri = OnvifEventHelpers.ConvertEndpointReferenceTypeToUri(subscriptionResponse.SubscriptionReference);
                if (uri != null)
                {
                    m_subscriptionReference = uri.ToString();
                    if (subscriptionResponse.SubscriptionReference.ReferenceParameters != null)
                    {
                        // Each reference-parameter XML element becomes one message header. The
                        // same list object is stored under all four actions that are sent to the
                        // subscription.
                        var subscriptionHeaders = subscriptionResponse.SubscriptionReference.ReferenceParameters.Any.Select(xmlElement => 
                            (MessageHeader)new SubscriptionReferenceHeader(xmlElement)).ToList();
                        // This may not be necessary as the headers are added to all requests. It doesnt hurt...
                        m_actionToHeaderElementsDict[PullRequestAction] = subscriptionHeaders;
                        m_actionToHeaderElementsDict[SetSynchronizationPointAction] = subscriptionHeaders;
                        m_actionToHeaderElementsDict[RenewRequestAction] = subscriptionHeaders;
                        m_actionToHeaderElementsDict[UnsubscribeRequestAction] = subscriptionHeaders;
                    }

                    // This object is passed to the client, so the headers stored above are
                    // available to its requests.
                    m_pullPointClient = new PullPointSubscriptionClientCcr(m_dispatcherQueue, m_connectParams, m_subscriptionReference, this, true);
                    // Twenty seconds is longer than the 15-second pull timeout, so a pull the
                    // camera holds open for its full timeout can still return before the client
                    // gives up.
                    m_pullPointClient.OperationTimeout = TimeSpan.FromSeconds(20);
                }
                else
                {
                    m_subscriptionReference = null;
                    if (m_pullPointClient != null)
                    {
                        m_pullPointClient.Dispose();
                        m_pullPointClient = null;
                    }
                    DebugTrace.Info("ONVIF", m_unitGuid, "AddSubscription: Unable to access the SubscriptionReference URI.");
                    // Without a client, StartReceivingEvents does nothing, and the caller learns
                    // this from the error status.
                    responseMsg.SetErrorInfo(StatusCode.UnknownError, "Unable to access the SubscriptionReference URI");
                }
            }
            DebugTrace.Info("ONVIF", m_unitGuid, "AddSubscription: Exit.");
        }
 
        /// <summary>
        /// Tears down local state first and then asks the device to unsubscribe. A fault from the
        /// device call ends up in responseMsg.
        /// </summary>
        public IEnumerator<ITask> RemoveSubscription(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "RemoveSubscription: Entry.");

            // The address is copied before being cleared. The unsubscribe can still be sent, while
            // the pull loop sees the null address and stops.
            var subscriptionReference = m_subscriptionReference;

            m_subscriptionReference = null;

            // this will stop the pull point
            if (m_pullPointClient != null)
            {
                m_pullPointClient.Dispose();
                m_pullPointClient = null;
            }

            // If no subscription was ever created, or it was already removed, there is nothing to
            // unsubscribe.
            if (string.IsNullOrEmpty(subscriptionReference))
            {
                yield break;
            }

            ONVIF.Event.UnsubscribeResponse unsubscribeResponse = null;

            // The unsubscribe is sent to the subscription manager address, using this object for
            // the stored headers.
            using (var subscriptionManagerClient = new SubscriptionManagerClientCcr(m_dispatcherQueue, m_connectParams, subscriptionReference, this, true))
            {
                yield return Arbiter.Choice(subscriptionManagerClient.UnsubscribeCcr(
                        new ONVIF.Event.Unsubscribe()
                        ),
                    delegate(ONVIF.Event.UnsubscribeResponse response)
                    {
                        unsubscribeResponse = response;
                    },
                    delegate(Exception exception)
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception); 
                    });
            }

            if (unsubscribeResponse == null)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "RemoveSubscription: Unsubscribe was unsuccessful.");
                // responseMsg info should be available (yield return gets it). Just pass it along.
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "RemoveSubscription: Exit.");
        }

        #region Start Receiving Events

        /// <summary>
        /// Must run after a successful AddSubscription. It sets a synchronization point and then
        /// launches the pull loop as a separate task without waiting for it.
        /// </summary>
        public IEnumerator<ITask> StartReceivingEvents()
        {
            var client = m_pullPointClient;

            if (client == null)
            {
                yield break;
            }

            ONVIF.Event.SetSynchronizationPointResponse SynchronizationResponse = null;
            Exception soapException = null;

            // This will recover from time gaps in the event queue
            yield return
                Arbiter.Choice(client.SetSynchronizationPointCcr(new ONVIF.Event.SetSynchronizationPoint()),
                    delegate(ONVIF.Event.SetSynchronizationPointResponse response)
                    {
                        SynchronizationResponse = response;
                    },
                    delegate(Exception exception)
                    {
                        soapException = exception;
                    });

            // A failed synchronization is only logged, and pulling starts anyway.
            if (SynchronizationResponse == null)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid,
                    "PullNotifications: Pull was unsuccessful. " + (soapException != null ? soapException.Message : string.Empty));
            }

            Arbiter.Activate(m_dispatcherQueue,
                new SafeIterativeTask(delegate { return PullNotifications(); }));
        }

        /// <summary>
        /// Runs until the subscription address is cleared or the manager is disposed. Each step of
        /// the loop waits on the dispatcher queue instead of blocking a thread.
        /// </summary>
        private IEnumerator<ITask> PullNotifications()
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "PullNotifications: Entry.");

            while (!string.IsNullOrEmpty(m_subscriptionReference) && !m_disposed)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, "PullNotifications: Begin of pull loop iteration.");
                // The client is read again on each pass because a subscription rebuild below
                // replaces it.
                var client = m_pullPointClient;

                if (client == null)
                {
                    yield break;
                }

                ONVIF.Event.PullMessagesResponse PullResponse = null;
                Exception soapException = null;
                // Asks for up to five messages and lets the camera wait up to 15 seconds before
                // replying.
                yield return
                    Arbiter.Choice(client.PullMessagesCcr(new ONVIF.Event.PullMessages
                    {
                        Timeout = OnvifEventHelpers.CreateRelativeTimeSpanFromSeconds(PullRequestTimeout),
                        MessageLimit = MaxMessagesPerResponse
                    }),
                        delegate(ONVIF.Event.PullMessagesResponse response)
                        {
                            PullResponse = response;
                        },
                        delegate(Exception exception)
                        {
                            soapException = exception;
                        });

                if (PullResponse == null)
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid,
                        "PullNotifications: Pull was unsuccessful. " + (soapException != null ? soapException.Message : string.Empty));

                    // Timeouts, whether direct or wrapped as the inner exception, are only logged,
                    // and the loop pulls again. Another fault rebuilds the subscription only if
                    // the previous pull succeeded, so repeated faults do not rebuild it again and
                    // again.
                    if (soapException != null
                        && !(soapException is TimeoutException) && !(soapException.InnerException is TimeoutException)
                        && m_lastPullWasSuccessful)
                    {
                        m_lastPullWasSuccessful = false;

                        var response = new ResponseMsg();
                        // Each rebuild step is awaited, so the removal finishes before the new
                        // subscription is created. If AddSubscription fails, the address stays
                        // null and the loop ends.
                        yield return new SafeIterativeTask(() => RemoveSubscription(response));
                        // Clears any unsubscribe fault so that the response reflects only the add
                        // step.
                        response.ResetToOkStatus();
                        yield return new SafeIterativeTask(() => AddSubscription(response));
                    }

                }
                else
                {
                    m_lastPullWasSuccessful = true;

                    // Both times come from the same response, so the remaining lifetime is
                    // measured on the camera's own clock.
                    if ((PullResponse.TerminationTime - PullResponse.CurrentTime).TotalSeconds < MinimumExpiryTime)
                    {
                        // don't keep sending renews...
                        if (!m_sentRenew || (DateTime.UtcNow - m_lastRenewSentTime) > ExpireRenewRequest)
                        {
                            m_lastRenewSentTime = DateTime.UtcNow;
                            m_sentRenew = true;
                            // The renew runs as its own task without being awaited, so pulling
                            // goes on while it is in progress.
                            Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(() => RenewSubscription()));
                        }
                    }

                    if (PullResponse.NotificationMessage != null)
                    {
                        // The unit finishes processing the batch before the next pull is sent.
                        yield return new SafeIterativeTask(() => m_unit.ProcessEvents(PullResponse.NotificationMessage));
                    }
                }
            }

            // This should only be true if m_disposed is true or m_subscriptionReference is null.
            if (m_pullPointClient != null)
            {
                // The address being null or the manager being disposed both end the loop, and the
                // client is released here. After RemoveSubscription, the client is already null.
                m_pullPointClient.Dispose();
                m_pullPointClient = null;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "PullNotifications: Exit.");
        }
        #endregion

        /// <summary>
        /// Extends the lifetime by another 120 seconds. A failed renew is only logged; if the
        /// subscription then expires, later pull faults lead to a rebuild.
        /// </summary>
        private IEnumerator<ITask> RenewSubscription()
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "RenewSubscription: Entry.");

            var subscriptionReference = m_subscriptionReference;

            // Returning here leaves m_sentRenew set, so a new renew waits for the five-minute
            // interval.
            if (string.IsNullOrEmpty(subscriptionReference))
            {
                yield break;
            }

            ONVIF.Event.RenewResponse renewResponse = null;
            Exception soapException = null;

            using (var subscriptionManager = new SubscriptionManagerClientCcr(m_dispatcherQueue, m_connectParams, subscriptionReference, this, true))
            {
                yield return
                    Arbiter.Choice(subscriptionManager.RenewCcr(new ONVIF.Event.Renew
                    {
                        TerminationTime = OnvifEventHelpers.CreateRelativeTimeSpanFromSeconds(TerminationDelay)
                    }),
                        delegate(ONVIF.Event.RenewResponse response)
                        {
                            renewResponse = response;
                        },
                        delegate(Exception exception)
                        {
                            soapException = exception;
                        });
            }

            if (renewResponse == null)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid,
                    "RenewSubscription: Renew was unsuccessful. " + (soapException != null ? soapException.Message : string.Empty));
            }
            // Cleared whether or not the renew succeeded, so the next pull that reports a short
            // lifetime can start another renew immediately.
            m_sentRenew = false;
            DebugTrace.Info("ONVIF", m_unitGuid, "RenewSubscription: Exit.");
        }
        #endregion
    }
    #endregion
}
