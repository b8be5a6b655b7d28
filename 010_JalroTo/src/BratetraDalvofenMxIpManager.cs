using Microsoft.Ccr.Core;
using JalroTo.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnitDriverBase;
using UnitDriverBase.CCR;
using UnitDriverCommon;

namespace JalroTo
{

    /// <summary>
    /// Shared by units through a ref parameter. It holds one outgoing UdpClient, one listening
    /// client, and the map from request id to pending request context.
    /// </summary>
    class BratetraDalvofenMxIpManager : IDisposable
    {
        bool m_isRunning = false;
        /// <summary>
        /// Sequence number sent with each request; it is updated from replies in
        /// WaitForMxIpMessage. As a byte it wraps from 255 to 0.
        /// </summary>
        byte m_currentSeqNumber = 1;
        uint m_currentRequestId = 0;
        bool m_isDisposed = false;

        /// <summary>
        /// How long a sender waits for the reply to its request: the 10 s that an HTTP request
        /// to a unit is given.
        /// </summary>
        private const int MXIP_REQUEST_TIMEOUT_MS = 10000;

        readonly DispatcherQueue m_dispatcherQueue;

        readonly UdpClient m_client = new UdpClient();
        readonly UdpClient m_responseClient;

        /// <summary>
        /// This map is read and changed under m_mapLockPort; only Dispose clears it without the lock.
        /// </summary>
        readonly Dictionary<uint, RequestMessageContext> m_nfkMxIpRequests = new Dictionary<uint, RequestMessageContext>();

        public ILockPort m_mapLockPort = CcrLock.BuildLockPort();

        public BratetraDalvofenMxIpManager(int udpLisenPort, DispatcherQueue dispatcherQueue)
        {
            m_dispatcherQueue = dispatcherQueue;
            m_responseClient = new UdpClient(udpLisenPort);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    StopReceiving();

                    if (m_client != null)
                        m_client.Close();

                    if (m_responseClient != null)
                        m_responseClient.Close();

                    m_nfkMxIpRequests.Clear();
                }

                m_isDisposed = true;
            }
        }

      
        public IEnumerator<ITask> RemoveUnitPendingRequest(Guid unitGuid)
        {
            // The matching ids are collected under the lock. Each removed request's PortSet gets an
            // exception, so its sender stops waiting.
            using (var ccrLock = new CcrLock(m_mapLockPort))
            {
                yield return ccrLock.Lock();

                var requestIds = m_nfkMxIpRequests.Where(msg => msg.Value.UnitCallback.GetUnitGuid() == unitGuid).Select(msg => msg.Key).ToList();
                foreach (var requestId in requestIds)
                {
                    m_nfkMxIpRequests[requestId].PortSet.Post(new OperationCanceledException("MxIp request " + requestId + " removed for unit " + unitGuid));
                    m_nfkMxIpRequests.Remove(requestId);
                }
            }
        }

        public IEnumerator<ITask> SendMxIpGetMessage(ConnectParams connectParams, byte msgGroup, byte msgVar, IBratetraDalvofenMxIpUnitCallback unitCallback)
        {
            yield return new SafeIterativeTask(() => SendMxIpMessage(connectParams, msgGroup, msgVar, unitCallback));
        }

        public IEnumerator<ITask> SendMxIpSetMessage(ConnectParams connectParams, byte msgGroup, byte msgVar, int value, IBratetraDalvofenMxIpUnitCallback unitCallback)
        {
            yield return new SafeIterativeTask(() => SendMxIpMessage(connectParams, msgGroup, msgVar, unitCallback, value, true));
        }
     

        IEnumerator<ITask> SendMxIpMessage(ConnectParams connectParams, byte msgGroup, byte msgVar, IBratetraDalvofenMxIpUnitCallback unitCallback, int value = 0, bool set = false)
        {
            var ccrPortSet = new PortSet<EmptyValue, Exception>();
            // IPAddress.Parse throws on a malformed IPv4 string before anything is registered.
            var ipEndPoint = new IPEndPoint(IPAddress.Parse(connectParams.IPv4), (int)connectParams.ControlPort);
            uint requestId;

            using (var ccrLock = new CcrLock(m_mapLockPort))
            {
                yield return ccrLock.Lock();

                // When the current id is still pending, for example after the uint wraps, nothing is
                // sent and the call returns straight away.
                if (m_nfkMxIpRequests.ContainsKey(m_currentRequestId))
                    yield break;

                // The request is registered before it is sent, so a fast reply can always find
                // its context.
                requestId = m_currentRequestId;
                m_nfkMxIpRequests.Add(requestId, new RequestMessageContext(unitCallback, ccrPortSet, DateTime.UtcNow));

                // A failed send gets no reply: the request leaves the map and its exception goes to
                // the PortSet, where the wait below logs it. The id is still incremented.
                yield return Arbiter.Choice(
                            ApmToCcrAdapters.Send(
                                    m_client,
                                    ipEndPoint,
                                    set == false ? BratetraDalvofenMessageHelper.BuildMxIpGetMsgReq(m_currentRequestId, msgGroup, msgVar, m_currentSeqNumber) : BratetraDalvofenMessageHelper.BuildMxIpSetMsgReq(m_currentRequestId, msgGroup, msgVar, m_currentSeqNumber, value)

                                    ),
                            delegate (EmptyValue c) { /* We are  here if the Sending is completed*/ },
                            delegate (Exception e) { m_nfkMxIpRequests.Remove(requestId); ccrPortSet.Post(e); }
                        );

                // The id advances inside the lock, after the send, so concurrent senders never
                // reuse it while the send is running.
                m_currentRequestId++;
            }

            // Waits after the lock is released until the receive loop posts to this PortSet.
            // With no reply the wait ends after MXIP_REQUEST_TIMEOUT_MS and the request is
            // removed from the map.
            var timedOut = false;
            var timeoutPort = new Port<DateTime>();
            m_dispatcherQueue.EnqueueTimer(TimeSpan.FromMilliseconds(MXIP_REQUEST_TIMEOUT_MS), timeoutPort);
            yield return Arbiter.Choice(
                            Arbiter.Receive(false, (Port<EmptyValue>)ccrPortSet, delegate (EmptyValue c) { /* We are here if a response to the Request arived*/ }),
                            Arbiter.Receive(false, (Port<Exception>)ccrPortSet, ProcessException),
                            Arbiter.Receive(false, timeoutPort, delegate (DateTime t) { timedOut = true; })
                        );

            if (timedOut)
            {
                using (var ccrLock = new CcrLock(m_mapLockPort))
                {
                    yield return ccrLock.Lock();
                    m_nfkMxIpRequests.Remove(requestId);
                }
            }
      
        }

        public void StartReceiving()
        {
            // The loop checks m_isRunning before each receive, so the flag is set before the task
            // is queued.
            m_isRunning = true;
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(WaitForMxIpMessage));
        }

        public void StopReceiving()
        {
            // The loop only sees this flag once the current receive completes.
            m_isRunning = false;
        }

        void ProcessException(Exception exception)
        {
            if (exception != null)
            {
                DebugTrace.Error("Siqura", Guid.Empty, exception.Message);
            }
        }

       

        IEnumerator<ITask> WaitForMxIpMessage()
        {

            while (m_isRunning)
            {
                IPEndPoint respEndPoint = null;
                BratetraDalvofenMxIpResponseMsg respMsg = null;

                yield return Arbiter.Choice(
                    ApmToCcrAdapters.Receive(m_responseClient),
                    delegate (Tuple<IPEndPoint, byte[]> resp)
                    {
                        if (resp != null)
                        {
                            respEndPoint = resp.Item1;
                            // A receive error leaves both values null, so the iteration skips and
                            // the loop receives again.
                            respMsg = BratetraDalvofenMessageHelper.ParseGetResponse(resp.Item2);
                        }
                    },
                    ProcessException
                );

                if (respEndPoint != null && respMsg != null)
                {
                    using (var ccrLock = new CcrLock(m_mapLockPort))
                    {

                        yield return ccrLock.Lock();

                        RequestMessageContext requestContext;
                        if (m_nfkMxIpRequests.TryGetValue(respMsg.RequestId, out requestContext))
                        {
                            // Bratetra seems to return wrong SequenceNumber to the unit enforce the unit to Inc the SeqNumber.
                            m_currentSeqNumber = (byte)(respMsg.SequenceNumber + 1); 
                        }
                        // The entry is removed before the unit handles the reply, so a duplicate
                        // reply with the same id is ignored.
                        m_nfkMxIpRequests.Remove(respMsg.RequestId); // Remove from the send requests

                        // The unit callback runs while the map lock is held, so its own sends wait
                        // until it finishes.
                        if (requestContext != null && requestContext.UnitCallback != null && requestContext.PortSet != null)
                        {
                            // Call the Unit to process the Message 
                            yield return new SafeIterativeTask(() => requestContext.UnitCallback.OnReceiveMxIpMessage(respMsg));

                            // After the Message was process by the unit post an entry to indicate that was processed
                            requestContext.PortSet.Post(EmptyValue.SharedInstance);
                        }

                    }
                 
                }


            }

        }

    }

    /// <summary>
    /// Holds one pending request: the unit to call back, the port the sender waits on, and the UTC
    /// send time.
    /// </summary>
    class RequestMessageContext
    {
        public IBratetraDalvofenMxIpUnitCallback UnitCallback { get; set; }
        public PortSet<EmptyValue, Exception> PortSet { get; set; }
        public DateTime RequestTime { get; set; }

        public RequestMessageContext(IBratetraDalvofenMxIpUnitCallback unitCallback, PortSet<EmptyValue, Exception> ccrPortSet, DateTime currenTime)
        {
            UnitCallback = unitCallback;
            PortSet = ccrPortSet;
            RequestTime = currenTime;
        }

    }

}
