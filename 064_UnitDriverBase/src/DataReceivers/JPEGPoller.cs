/*
 * Polls an HTTP source for JPEG images on a CCR dispatcher queue and raises OnDataReceived with
 * each image. StartReceiving sets the running flag and schedules the FetchJPEG iterator. Each loop
 * pass fetches one page, hands over any JPEG bytes, then waits out the rest of the polling
 * interval. SetConfig derives that interval from the FPS parameter. StopReceiving only clears the
 * flag, so the loop ends at its next check, after the fetch or wait in progress.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using UnitDriverCommon;
using Cameras.Common.Parameters;
using UnitDriverBase.CCR;
using Microsoft.Ccr.Core;

namespace UnitDriverBase.DataReceivers
{
    public class JPEGPoller : IDataReceiver
    {
        private bool m_isRunning;
        private DispatcherQueue m_dispatcherQueue;
        private HttpPageRetriever m_pageRetriever;
        private int m_pollingInterval;
        private SimpleHttpRequestMsg m_simpleHttpRequestMsg;

        public event DataReceived OnDataReceived;

        protected void InvokeDataReceived(byte[] buffer, int size)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate, even if a subscriber detaches in between.
            var eventDataReceived = OnDataReceived;
            if (eventDataReceived != null)
                eventDataReceived(buffer, size);
        }


        public JPEGPoller(ConnectParams connectParams, string uriPath, DispatcherQueue dispatcherQueue, Cookie cookie = null)
        {
            m_isRunning = false;
            m_dispatcherQueue = dispatcherQueue;
            m_pageRetriever = new JPEGHttpPageRetriever();
            m_simpleHttpRequestMsg = new SimpleHttpRequestMsg(connectParams, uriPath, cookie);
        }

        public bool IsReceiving()
        {
            return m_isRunning;
        }

        public bool StartReceiving()
        {
            m_isRunning = true;
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(FetchJPEG));
            return m_isRunning;
        }

        public bool StopReceiving()
        {
            m_isRunning = false;
            // Always returns false, because the flag was just cleared.
            return m_isRunning;
        }

        private IEnumerator<ITask> FetchJPEG()
        {
            var sw = new Stopwatch();
            while (m_isRunning)
            {
                // Fresh message objects for each pass keep one fetch's status or image from
                // leaking into the next.
                var responseMsg = new ResponseMsg();
                var httpResponseMsg = new JPEGHttpResponseMsg();
                sw.Restart();

                // Yielding the nested task suspends the loop until the page retrieval finishes.
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(m_simpleHttpRequestMsg, responseMsg,
                    httpResponseMsg));

                if (responseMsg.IsOk())
                {
                    // A response reported as OK may still carry no image, and then no event is
                    // raised.
                    if (httpResponseMsg.JPEGData != null)
                    {
                        InvokeDataReceived(httpResponseMsg.JPEGData, httpResponseMsg.JPEGData.Length);
                    }
                }

                sw.Stop();
                // The fetch time is subtracted to keep a steady rate. With a 40 ms interval and a
                // 15 ms fetch, the wait is 25 ms. A 50 ms fetch gives -10, so the next fetch
                // starts at once. The interval stays 0 until FPS is set, so polling runs back to
                // back.
                var waitTime = m_pollingInterval - (int)sw.ElapsedMilliseconds;
                if (waitTime > 0)
                {
                    // The dispatcher's own timer: 064's CcrMultimediaTimer rests on winmm/ntdll,
                    // which Mono does not have (its type initializer throws, and its finalizer
                    // then brings the process down).
                    yield return CcrHelpers.CcrWait(waitTime, m_dispatcherQueue);
                }
            }
        }

        public bool SetConfig(ParamValuePairContainer paramValuePairContainer)
        {
            // A missing or non-integer FPS leaves the interval unchanged. The method returns true
            // in every case.
            if (paramValuePairContainer.Contains(ParameterType.FPS))
            {
                int val = 0;
                if (paramValuePairContainer[ParameterType.FPS].TryGetIntValue(ref val))
                {
                    UpdatePollingInterval(val);
                }
            }
            return true;
        }

        private void UpdatePollingInterval(int fps)
        {
            // For example, 25 fps gives 40 ms and 3 fps gives 333 ms. Zero fps gives 0, which
            // means no wait between fetches.
            m_pollingInterval = (fps == 0) ? 0 : (int)(1000.0 / fps);
        }
    }
}
