using System;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using System.Collections.Generic;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Media
{
    /// <summary>
    /// Provides methods, which allow you to retrieve and change media service settings with the
    ///  Concurrency and Coordination ("CCR") framework. The framework is included in the Microsoft Robotics Developer Studio SDK
    /// </summary>
    /// <remarks>
    /// Documentation for the Microsoft Robotics Developer Studio SDK can be found at the <see href="http://msdn.microsoft.com/en-us/library/dd486970.aspx">microsoft.com Web site</see> 
    /// </remarks>
    public partial class MediaClientCcr : IDisposable
    {
        /// <summary>
        /// Activate a Receiver, Co-routine or a CCR Iterator for execution.
        /// </summary>
        /// <returns>Port to which the async result is sent.</returns>
        /// <remarks>
        /// Documentation of the Arbiter.Activate can be found at the <see href="http://msdn.microsoft.com/en-us/library/dd732692.aspx">microsoft.com Web site</see>
        /// </remarks>
        /// <seealso cref="GetOSDOptionsCcr"/>
        public PortSet<GetOSDOptionsResponse, Exception> GetOSDOptionsCcr(GetOSDOptions request)
        {
            // The port is created before any work is scheduled and returned at once, so the caller
            // gets it right away and receives the device's answer or the error on it later.
            PortSet<GetOSDOptionsResponse, Exception> resultPort = new PortSet<GetOSDOptionsResponse, Exception>();
            // The request is wrapped once, outside the retry helper, so every attempt sends the
            // same message object. This method itself only schedules the work on DispatcherQueue
            // and never blocks.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetOSDOptionsRequest(request), resultPort, this.GetOSDOptionsCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// Each run of this iterator is one attempt. Exactly one item is posted per attempt: the
        /// response on success, or the exception on failure.
        /// </summary>
        private IEnumerator<ITask> GetOSDOptionsCcrInternal(GetOSDOptionsRequest request, PortSet<GetOSDOptionsResponse, Exception> resultPort)
        {
            // A new channel is built on every attempt, so a retry never reuses the channel of a
            // failed attempt.
            MediaChannel serviceChannel = this.CreateChannel();
            bool failed = false;
            // The iterator stays suspended here until the Begin/End pair completes. The CCR then
            // runs exactly one of the two handlers below.
            yield return Arbiter.Choice(
                Arbiter.FromBeginEndAsyncOperation<GetOSDOptionsResponse1>(callback => serviceChannel.BeginGetOSDOptions(request, callback, null), result =>
                {
                    // A null reply from the service is forwarded as a null response rather than as
                    // an exception, so receivers must handle null on the response side.
                    resultPort.Post(result != null ? result.GetOSDOptionsResponse : null);
                }, failureException =>
                {
                    // The fault goes to the Exception side of the port. A caller's Choice
                    // therefore receives either an answer or an error, never both from the same
                    // attempt.
                    resultPort.Post(failureException);
                    failed = true;
                }));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Activate a Receiver, Co-routine or a CCR Iterator for execution.
        /// </summary>
        /// <returns>Port to which the async result is sent.</returns>
        /// <remarks>
        /// Documentation of the Arbiter.Activate can be found at the <see href="http://msdn.microsoft.com/en-us/library/dd732692.aspx">microsoft.com Web site</see>
        /// </remarks>
        /// <seealso cref="SetOSDCcr"/>
        public PortSet<SetOSDResponse, Exception> SetOSDCcr(SetOSD request)
        {
            PortSet<SetOSDResponse, Exception> resultPort = new PortSet<SetOSDResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new SetOSDRequest(request), resultPort, this.SetOSDCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// This has the same attempt shape as GetOSDOptionsCcrInternal: a fresh channel, one post
        /// per attempt, and a null reply passed through as null.
        /// </summary>
        private IEnumerator<ITask> SetOSDCcrInternal(SetOSDRequest request, PortSet<SetOSDResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = this.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromBeginEndAsyncOperation<SetOSDResponse1>(callback => serviceChannel.BeginSetOSD(request, callback, null), result =>
                {
                    // A null SetOSDResponse1 becomes a null SetOSDResponse on the port.
                    resultPort.Post(result != null ? result.SetOSDResponse : null);
                }, failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Activate a Receiver, Co-routine or a CCR Iterator for execution.
        /// </summary>
        /// <returns>Port to which the async result is sent.</returns>
        /// <remarks>
        /// Documentation of the Arbiter.Activate can be found at the <see href="http://msdn.microsoft.com/en-us/library/dd732692.aspx">microsoft.com Web site</see>
        /// </remarks>
        /// <seealso cref="CreateOSDCcr"/>
        public PortSet<CreateOSDResponse, Exception> CreateOSDCcr(CreateOSD request)
        {
            PortSet<CreateOSDResponse, Exception> resultPort = new PortSet<CreateOSDResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new CreateOSDRequest(request), resultPort, this.CreateOSDCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// This has the same attempt shape as the other internal iterators. A null reply is posted
        /// as a null CreateOSDResponse, not as an error.
        /// </summary>
        private IEnumerator<ITask> CreateOSDCcrInternal(CreateOSDRequest request, PortSet<CreateOSDResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = this.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromBeginEndAsyncOperation<CreateOSDResponse1>(callback => serviceChannel.BeginCreateOSD(request, callback, null), result =>
                {
                    resultPort.Post(result != null ? result.CreateOSDResponse : null);
                }, failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Activate a Receiver, Co-routine or a CCR Iterator for execution.
        /// </summary>
        /// <returns>Port to which the async result is sent.</returns>
        /// <remarks>
        /// Documentation of the Arbiter.Activate can be found at the <see href="http://msdn.microsoft.com/en-us/library/dd732692.aspx">microsoft.com Web site</see>
        /// </remarks>
        /// <seealso cref="DeleteOSDCcr"/>
        public PortSet<DeleteOSDResponse, Exception> DeleteOSDCcr(DeleteOSD request)
        {
            PortSet<DeleteOSDResponse, Exception> resultPort = new PortSet<DeleteOSDResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new DeleteOSDRequest(request), resultPort, this.DeleteOSDCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// This has the same attempt shape as the other internal iterators. A failed delete is
        /// reported only through the Exception side of the port.
        /// </summary>
        private IEnumerator<ITask> DeleteOSDCcrInternal(DeleteOSDRequest request, PortSet<DeleteOSDResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = this.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromBeginEndAsyncOperation<DeleteOSDResponse1>(callback => serviceChannel.BeginDeleteOSD(request, callback, null), result =>
                {
                    resultPort.Post(result != null ? result.DeleteOSDResponse : null);
                }, failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
    }
}
