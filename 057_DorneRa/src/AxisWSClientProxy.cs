/*
 * Exposes a COM-callable client that asks camera units for their supported services, events and
 * lights, and can set a light. Every outcome is reported through events rather than return values.
 * Service and event queries go through one static AsyncRequestManager and finish in the public
 * completion handlers, which end the request, remove it from the manager and raise the matching
 * event. Light queries and light changes run on the thread pool with a per-unit
 * CancellationTokenSource, kept in m_pendingTasks, which also enforces TransactionTimeout.
 * Failures raise the result event with false and empty data, and exceptions are traced through
 * OnDebugTraceReceived.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DorneRa.CameraApplicationPlatform;
using DorneRa.WebServices.AsyncRequests;
using DorneRa.WebServices.Generated.EntryService;

namespace DorneRa
{
    /// <summary>
    /// COM clients bind to IAxisWSClientProxy and receive events through
    /// IAxisWSClientProxyCallbacks. With ClassInterfaceType.None no class interface is generated,
    /// so members outside those interfaces cannot be reached from COM.
    /// </summary>
    [ComVisible(true)]
    [Guid("c849b79f-a18c-486b-8ce2-be867d8e269d")]
    [ComSourceInterfaces(typeof(IAxisWSClientProxyCallbacks))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAxisWSClientProxy))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class AxisWSClientProxy : IAxisWSClientProxy
    {
        //"GetSupportedServices" and "GetSupportedEvents" use the same request manager
        private static readonly AsyncRequestManager s_requestManager = new AsyncRequestManager();

        /// <summary>
        /// Holds at most one live CancellationTokenSource per unit for the light operations. An
        /// entry is replaced by the next light call for the same unit and removed by the task that
        /// owns it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> m_pendingTasks =
            new ConcurrentDictionary<Guid, CancellationTokenSource>();

        /// <summary>
        /// Turns the events result into XML text for the COM event. Because StringWriter reports
        /// UTF-16, the XML declaration names utf-16 whatever encoding the caller later uses.
        /// </summary>
        private static string Serialize(AxisApplicationEventsXml applicationEvents)
        {
            string returnValue = null;
            var serializer = new XmlSerializer(typeof(AxisApplicationEventsXml));
            using (TextWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, applicationEvents);
                returnValue = writer.ToString();
            }
            return returnValue;
        }

        public event OnReceiveSupportedEventsDelegate OnSupportedEventsReceived;
        public event OnReceiveSupportedServicesDelegate OnSupportedServicesReceived;
        public event OnReceiveSupportedLightsDelegate OnSupportedLightsReceived;
        public event OnReceiveSetLightDelegate OnSetLightReceived;
        public event OnReceiveDebugTraceDelegate OnDebugTraceReceived;

        /// <summary>
        /// Shared through the static request manager, so setting it on one proxy changes the
        /// timeout for every instance. The light calls also pass it to CancellationTokenSource,
        /// which reads it as milliseconds: -1 means no timeout, and other negative values make
        /// CreateCancellationToken throw before any event is raised.
        /// </summary>
        public int TransactionTimeout
        {
            get { return (int)s_requestManager.Timeout; }
            set { s_requestManager.Timeout = value; }
        }

        public AxisWSClientProxy()
        {
        }

        /// <summary>
        /// Stops both kinds of work for a unit: the manager drops a services or events request, and
        /// the light task's token is cancelled. The token is left in m_pendingTasks so the task's
        /// finally block can still recognise and dispose its own source.
        /// </summary>
        public void CancelPendingRequest(Guid unitGuid)
        {
            s_requestManager.RemoveRequest(unitGuid);
            CancelTask(unitGuid);
        }

        public void GetSupportedEventsAsync(string[] eventNamespaces, IRequestContext requestContext)
        {
            // The caller's context is copied so the request keeps its own snapshot. The handler is
            // attached before the request is registered and started, so an early completion is
            // still seen.
            var asyncRequest = new AsyncGetSupportedEvents(new RequestContext(requestContext), eventNamespaces);
            asyncRequest.OnAsyncRequestCompletedEvent += OnGetSupportedEventsCompleted;
            s_requestManager.AddRequest(asyncRequest);
            asyncRequest.BeginAsyncRequest();
        }

        public void GetSupportedServicesAsync(IRequestContext requestContext)
        {
            var asyncRequest = new AsyncGetSupportedServices(new RequestContext(requestContext));
            asyncRequest.OnAsyncRequestCompletedEvent += OnGetSupportedServicesCompleted;
            s_requestManager.AddRequest(asyncRequest);
            asyncRequest.BeginAsyncRequest();
        }

        public void GetSupportedLightsAsync(IRequestContext requestContext)
        {
            // Cancels and replaces any earlier light operation still pending for this unit.
            var token = CreateCancellationToken(requestContext.UnitGuid);

            try
            {
                // Task.Run receives the token, so if the token is cancelled before the delegate
                // starts, the delegate never runs and no OnSupportedLightsReceived is raised.
                Task.Run(async () =>
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    var request = new AsyncGetSupportedLights(new RequestContext(requestContext), token);

                    try
                    {
                        var responseLightType = await request.DoRequestAsync();

                        var callback = OnSupportedLightsReceived;

                        if (callback != null)
                        {
                            // A response that arrives after a cancellation or after
                            // TransactionTimeout is still passed on, but flagged as unsuccessful.
                            callback(!token.IsCancellationRequested, request.RequestContext, (int)responseLightType);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (OnDebugTraceReceived != null)
                        {
                            OnDebugTraceReceived(string.Format("GetSupportedLightsAsync Exception: {0}", ex));
                        }
                        if (OnSupportedLightsReceived != null)
                        {
                            OnSupportedLightsReceived(false, request.RequestContext, 0);
                        }
                    }
                    finally
                    {
                        // Removes the source only if it is still the one created for this call, so
                        // a newer call for the same unit keeps its own.
                        DisposeOwnCancellationToken(requestContext.UnitGuid, token);
                    }
                }, token);
            }
            catch (Exception ex)
            {
                // Reached only when scheduling the task fails. The caller's original context is
                // reported because no copy exists yet, and the token created above is discarded.
                if (OnDebugTraceReceived != null)
                {
                    OnDebugTraceReceived(string.Format("GetSupportedLightsAsync Exception: {0}", ex));
                }
                if (OnSupportedLightsReceived != null)
                {
                    OnSupportedLightsReceived(false, requestContext, 0);
                }
                DisposeCancellationToken(requestContext.UnitGuid);
            }
        }

        /// <summary>
        /// Uses the same scheduling and token handling as GetSupportedLightsAsync, but the outcome
        /// is only a success flag.
        /// </summary>
        public void SetLightAsync(int newState, int lightType, IRequestContext requestContext)
        {
            var token = CreateCancellationToken(requestContext.UnitGuid);

            try
            {
                Task.Run(async () =>
                {
                    var request = new AsyncSetLight(new RequestContext(requestContext), newState, lightType, token);

                    try
                    {
                        await request.DoRequestAsync();

                        // Success is reported only when the token was neither cancelled nor timed
                        // out by the time the request returns; otherwise false is reported.
                        if (!token.IsCancellationRequested)
                        {
                            if (OnSetLightReceived != null)
                            {
                                OnSetLightReceived(true, request.RequestContext);
                            }
                        }
                        else
                        {
                            if (OnSetLightReceived != null)
                            {
                                OnSetLightReceived(false, request.RequestContext);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (OnDebugTraceReceived != null)
                        {
                            OnDebugTraceReceived(string.Format("SetLightAsync Exception: {0}", ex));
                        }
                        if (OnSetLightReceived != null)
                        {
                            OnSetLightReceived(false, request.RequestContext);
                        }
                    }
                    finally
                    {
                        DisposeOwnCancellationToken(requestContext.UnitGuid, token);
                    }
                }, token);
            }
            catch (Exception ex)
            {
                if (OnDebugTraceReceived != null)
                {
                    OnDebugTraceReceived(string.Format("SetLightAsync Exception: {0}", ex));
                }
                if (OnSetLightReceived != null)
                {
                    OnSetLightReceived(false, requestContext);
                }
                DisposeCancellationToken(requestContext.UnitGuid);
            }
        }

        /// <summary>
        /// Completion handler attached to AsyncGetSupportedServices. A sender of another type, or
        /// one already disposed, yields a failure with no context, since there is no request to
        /// take a context from.
        /// </summary>
        public void OnGetSupportedServicesCompleted(object sender)
        {
            var asyncRequest = sender as AsyncGetSupportedServices;

            if (asyncRequest != null && !asyncRequest.IsDisposed)
            {
                try
                {
                    asyncRequest.EndAsyncRequest();
                    s_requestManager.RemoveRequest(asyncRequest.RequestContext.UnitGuid);

                    var axisWebServicesResponse = asyncRequest.Result;
                    // Maps namespaces reported by the unit to the AxisWebService values whose
                    // Description text equals them. Namespaces with no matching value are dropped,
                    // the order follows the response, and a namespace listed twice appears twice.
                    // For example, a response with namespaces N1 and N2, where only one enum value
                    // has the description N2, yields an array holding just that value.
                    var supportedAxisWebServices = Enum.GetValues(typeof(AxisWebService)).Cast<AxisWebService>().ToArray();
                    supportedAxisWebServices = axisWebServicesResponse
                                               .Join(supportedAxisWebServices,
                                                     axisWs => axisWs.Namespace, supported => supported.Description(),
                                                     (axisWs, supported) => supported)
                                               .ToArray();

                    // Copied into a local so the null check and the call use the same delegate
                    // list, even if a subscriber detaches in between.
                    var callback = OnSupportedServicesReceived;

                    if (callback != null)
                    {
                        callback(true, asyncRequest.RequestContext, supportedAxisWebServices);
                    }
                }
                catch (Exception ex)
                {
                    if (OnDebugTraceReceived != null)
                    {
                        OnDebugTraceReceived(string.Format("OnGetSupportedServicesCompleted Exception: {0}", ex));
                    }
                    var callback = OnSupportedServicesReceived;

                    if (callback != null)
                    {
                        callback(false, asyncRequest.RequestContext, null);
                    }
                }
            }
            else
            {
                var callback = OnSupportedServicesReceived;

                if (callback != null)
                {
                    callback(false, null, null);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as OnGetSupportedServicesCompleted, but passes the result as
        /// serialized XML text instead of an array.
        /// </summary>
        public void OnGetSupportedEventsCompleted(object sender)
        {
            var asyncRequest = sender as AsyncGetSupportedEvents;

            if (asyncRequest != null && !asyncRequest.IsDisposed)
            {
                try
                {
                    asyncRequest.EndAsyncRequest();
                    s_requestManager.RemoveRequest(asyncRequest.RequestContext.UnitGuid);

                    var applicationEvents = asyncRequest.Result;
                    var callback = OnSupportedEventsReceived;

                    if (callback != null)
                    {
                        callback(true, asyncRequest.RequestContext, Serialize(applicationEvents));
                    }
                }
                catch (Exception ex)
                {
                    if (OnDebugTraceReceived != null)
                    {
                        OnDebugTraceReceived(string.Format("OnGetSupportedEventsCompleted Exception: {0}", ex));
                    }
                    var callback = OnSupportedEventsReceived;

                    if (callback != null)
                    {
                        callback(false, asyncRequest.RequestContext, null);
                    }
                }
            }
            else
            {
                var callback = OnSupportedEventsReceived;

                if (callback != null)
                {
                    callback(false, null, null);
                }
            }
        }

        /// <summary>
        /// Always starts from a fresh source: any earlier source for the unit is cancelled and
        /// disposed first, which aborts that unit's previous light operation. The new source
        /// cancels itself after TransactionTimeout milliseconds.
        /// </summary>
        private CancellationToken CreateCancellationToken(Guid unitGuid)
        {
            DisposeCancellationToken(unitGuid);

            var cancellationTokenSource = new CancellationTokenSource(TransactionTimeout);
            m_pendingTasks.TryAdd(unitGuid, cancellationTokenSource);
            return cancellationTokenSource.Token;
        }

        private void DisposeCancellationToken(Guid unitGuid)
        {
            CancellationTokenSource cancellationTokenSource;
            if (m_pendingTasks.TryRemove(unitGuid, out cancellationTokenSource))
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Key and value are removed together through ICollection.Remove, so the entry goes only if
        /// it still holds this exact source. For example, call A stores S1 for unit U; call B for U
        /// disposes S1 and stores S2. When A finishes, the stored token is S2's rather than A's, so
        /// S2 stays for B.
        /// </summary>
        private void DisposeOwnCancellationToken(Guid unitGuid, CancellationToken token)
        {
            CancellationTokenSource cancellationTokenSource;
            if (m_pendingTasks.TryGetValue(unitGuid, out cancellationTokenSource)
                && cancellationTokenSource.Token == token
                && ((ICollection<KeyValuePair<Guid, CancellationTokenSource>>)m_pendingTasks).Remove(
                    new KeyValuePair<Guid, CancellationTokenSource>(unitGuid, cancellationTokenSource)))
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Cancels without removing or disposing, leaving cleanup to the task's finally block.
        /// </summary>
        private void CancelTask(Guid unitGuid)
        {
            CancellationTokenSource cancellationTokenSource;
            if (m_pendingTasks.TryGetValue(unitGuid, out cancellationTokenSource))
            {
                cancellationTokenSource.Cancel();
            }
        }
    }
}
