/*
 * Runs each PTZ operation as a CCR iterator. A fresh channel comes from the shared
 * PTZChannelFactory, and Arbiter.FromIAsyncResult wraps the asynchronous Begin/End pair. An
 * Arbiter.Choice then forwards either the reply or the exception to the caller's PortSet exactly
 * once. The iterator suspends at the yield until one branch has run, then hands the channel to
 * EndCall, so the channel is released only after the outcome has been posted. Operations whose
 * reply just wraps a list post the unwrapped array, and all others post the response object
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.PTZ;

namespace ONVIFCommunicationLayer.PTZ
{
    /// <summary>
    /// The attempts the PTZClientCcr wrappers call (no piece had them): a channel per attempt,
    /// the Begin/End pair, the response (or the array it carries) or the exception posted once,
    /// the channel closed after success and aborted after a failure.
    /// </summary>
    public partial class PTZClientCcr
    {
        /// <summary>
        /// Calling this method only builds the enumerator, and nothing is sent until a CCR task
        /// queue runs the iterator. resultPort then gets exactly one message: the whole response or
        /// the exception.
        /// </summary>
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(GetServiceCapabilitiesRequest request, PortSet<GetServiceCapabilitiesResponse, Exception> resultPort)
        {
            // Each attempt gets its own channel from the shared factory, so a channel that EndCall
            // has released is never used again.
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            // Written only by the exception branch and read after the yield, by which time the
            // Choice has already run one of its branches.
            bool failed = false;
            // FromIAsyncResult calls the Begin method with its own callback and, when that fires,
            // runs the End method, posting its return value or the exception it throws. The Choice
            // runs the matching handler once, and the yield resumes the iterator afterwards.
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetServiceCapabilities(request, callback, null), serviceChannel.EndGetServiceCapabilities),
                (GetServiceCapabilitiesResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            // Runs only after the outcome is posted, so a receiver on resultPort can already be
            // handling it while the channel is still being released.
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts only the PTZNode array, not the response. A null response and a reply without
        /// PTZNode both arrive as a null array on the success port, not as an exception.
        /// </summary>
        private IEnumerator<ITask> GetNodesCcrInternal(GetNodesRequest request, PortSet<PTZNode[], Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetNodes(request, callback, null), serviceChannel.EndGetNodes),
                (GetNodesResponse result) => resultPort.Post(result?.PTZNode),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Same sequence with GetNode. The GetNodeResponse is posted whole, so any unwrapping is
        /// left to the receiver.
        /// </summary>
        private IEnumerator<ITask> GetNodeCcrInternal(GetNodeRequest request, PortSet<GetNodeResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetNode(request, callback, null), serviceChannel.EndGetNode),
                (GetNodeResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts the whole GetConfigurationResponse. If EndGetConfiguration throws, for a timeout
        /// or a fault reply, that exception goes to the Exception port and the success port gets
        /// nothing.
        /// </summary>
        private IEnumerator<ITask> GetConfigurationCcrInternal(GetConfigurationRequest request, PortSet<GetConfigurationResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetConfiguration(request, callback, null), serviceChannel.EndGetConfiguration),
                (GetConfigurationResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Unwraps PTZConfiguration from the response, so a device that lists no configurations
        /// shows up as a null or empty array rather than as a failure.
        /// </summary>
        private IEnumerator<ITask> GetConfigurationsCcrInternal(GetConfigurationsRequest request, PortSet<PTZConfiguration[], Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetConfigurations(request, callback, null), serviceChannel.EndGetConfigurations),
                (GetConfigurationsResponse result) => resultPort.Post(result?.PTZConfiguration),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Sends the request as given and posts the SetConfigurationResponse once the reply is
        /// read. No retry is made, so a failed set surfaces only as the posted exception.
        /// </summary>
        private IEnumerator<ITask> SetConfigurationCcrInternal(SetConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginSetConfiguration(request, callback, null), serviceChannel.EndSetConfiguration),
                (SetConfigurationResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts the whole GetConfigurationOptionsResponse. The channel is created inside the
        /// iterator, so its lifetime is one Begin/End round trip.
        /// </summary>
        private IEnumerator<ITask> GetConfigurationOptionsCcrInternal(GetConfigurationOptionsRequest request, PortSet<GetConfigurationOptionsResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetConfigurationOptions(request, callback, null), serviceChannel.EndGetConfigurationOptions),
                (GetConfigurationOptionsResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts SendAuxiliaryCommandResponse whole. When the channel's factory carries
        /// OnvifEndpointBehavior, a fault reply is thrown as SoapFaultException from the End call
        /// and reaches the failure branch of the Choice.
        /// </summary>
        private IEnumerator<ITask> SendAuxiliaryCommandCcrInternal(SendAuxiliaryCommandRequest request, PortSet<SendAuxiliaryCommandResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginSendAuxiliaryCommand(request, callback, null), serviceChannel.EndSendAuxiliaryCommand),
                (SendAuxiliaryCommandResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Unwraps the Preset array. A null GetPresetsResponse posts null to the PTZPreset[] port,
        /// which a receiver cannot tell apart from a reply without presets.
        /// </summary>
        private IEnumerator<ITask> GetPresetsCcrInternal(GetPresetsRequest request, PortSet<PTZPreset[], Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetPresets(request, callback, null), serviceChannel.EndGetPresets),
                (GetPresetsResponse result) => resultPort.Post(result?.Preset),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts the whole SetPresetResponse, so whatever the device returns with it stays in the
        /// response object for the receiver to read.
        /// </summary>
        private IEnumerator<ITask> SetPresetCcrInternal(SetPresetRequest request, PortSet<SetPresetResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginSetPreset(request, callback, null), serviceChannel.EndSetPreset),
                (SetPresetResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts RemovePresetResponse. Its channel is new even right after a failed SetPreset,
        /// since every attempt creates one.
        /// </summary>
        private IEnumerator<ITask> RemovePresetCcrInternal(RemovePresetRequest request, PortSet<RemovePresetResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginRemovePreset(request, callback, null), serviceChannel.EndRemovePreset),
                (RemovePresetResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts GotoPresetResponse when EndGotoPreset returns. Anything EndGotoPreset throws is
        /// routed by FromIAsyncResult to the Exception port instead.
        /// </summary>
        private IEnumerator<ITask> GotoPresetCcrInternal(GotoPresetRequest request, PortSet<GotoPresetResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGotoPreset(request, callback, null), serviceChannel.EndGotoPreset),
                (GotoPresetResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Same single-response pattern for GotoHomePosition: one channel, one posted message, then
        /// EndCall.
        /// </summary>
        private IEnumerator<ITask> GotoHomePositionCcrInternal(GotoHomePositionRequest request, PortSet<GotoHomePositionResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGotoHomePosition(request, callback, null), serviceChannel.EndGotoHomePosition),
                (GotoHomePositionResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts SetHomePositionResponse whole. On failure, failed is set after the exception is
        /// posted, and both happen before EndCall reads it.
        /// </summary>
        private IEnumerator<ITask> SetHomePositionCcrInternal(SetHomePositionRequest request, PortSet<SetHomePositionResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginSetHomePosition(request, callback, null), serviceChannel.EndSetHomePosition),
                (SetHomePositionResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts ContinuousMoveResponse as soon as EndContinuousMove returns. The request is
        /// captured by the Begin lambda and sent unchanged.
        /// </summary>
        private IEnumerator<ITask> ContinuousMoveCcrInternal(ContinuousMoveRequest request, PortSet<ContinuousMoveResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginContinuousMove(request, callback, null), serviceChannel.EndContinuousMove),
                (ContinuousMoveResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts RelativeMoveResponse whole. The async state passed to Begin is null, because End
        /// takes only the IAsyncResult and nothing reads AsyncState.
        /// </summary>
        private IEnumerator<ITask> RelativeMoveCcrInternal(RelativeMoveRequest request, PortSet<RelativeMoveResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginRelativeMove(request, callback, null), serviceChannel.EndRelativeMove),
                (RelativeMoveResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts GetStatusResponse whole. Repeated status queries each make and release their own
        /// channel, one per call.
        /// </summary>
        private IEnumerator<ITask> GetStatusCcrInternal(GetStatusRequest request, PortSet<GetStatusResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetStatus(request, callback, null), serviceChannel.EndGetStatus),
                (GetStatusResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts AbsoluteMoveResponse whole, following the same channel, Choice and EndCall order
        /// as the other single-response methods.
        /// </summary>
        private IEnumerator<ITask> AbsoluteMoveCcrInternal(AbsoluteMoveRequest request, PortSet<AbsoluteMoveResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginAbsoluteMove(request, callback, null), serviceChannel.EndAbsoluteMove),
                (AbsoluteMoveResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts StopResponse whole. Nothing beyond the reply is awaited before EndCall releases
        /// the channel.
        /// </summary>
        private IEnumerator<ITask> StopCcrInternal(StopRequest request, PortSet<StopResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginStop(request, callback, null), serviceChannel.EndStop),
                (StopResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Unwraps the PresetTour array. A missing response gives a null PresetTour[] on the
        /// success port, so only a thrown exception reaches the Exception port.
        /// </summary>
        private IEnumerator<ITask> GetPresetToursCcrInternal(GetPresetToursRequest request, PortSet<PresetTour[], Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetPresetTours(request, callback, null), serviceChannel.EndGetPresetTours),
                (GetPresetToursResponse result) => resultPort.Post(result?.PresetTour),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts the whole GetPresetTourResponse, leaving the single tour inside it for the
        /// receiver.
        /// </summary>
        private IEnumerator<ITask> GetPresetTourCcrInternal(GetPresetTourRequest request, PortSet<GetPresetTourResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetPresetTour(request, callback, null), serviceChannel.EndGetPresetTour),
                (GetPresetTourResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts GetPresetTourOptionsResponse whole. The Choice's typed first handler binds to the
        /// success port of the port set that FromIAsyncResult returns.
        /// </summary>
        private IEnumerator<ITask> GetPresetTourOptionsCcrInternal(GetPresetTourOptionsRequest request, PortSet<GetPresetTourOptionsResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetPresetTourOptions(request, callback, null), serviceChannel.EndGetPresetTourOptions),
                (GetPresetTourOptionsResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts CreatePresetTourResponse whole, so the receiver reads whatever the reply carries
        /// from the response object.
        /// </summary>
        private IEnumerator<ITask> CreatePresetTourCcrInternal(CreatePresetTourRequest request, PortSet<CreatePresetTourResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginCreatePresetTour(request, callback, null), serviceChannel.EndCreatePresetTour),
                (CreatePresetTourResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts ModifyPresetTourResponse whole. One call of this method makes one attempt, with no
        /// retry after a failure.
        /// </summary>
        private IEnumerator<ITask> ModifyPresetTourCcrInternal(ModifyPresetTourRequest request, PortSet<ModifyPresetTourResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginModifyPresetTour(request, callback, null), serviceChannel.EndModifyPresetTour),
                (ModifyPresetTourResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts OperatePresetTourResponse whole once EndOperatePresetTour returns.
        /// </summary>
        private IEnumerator<ITask> OperatePresetTourCcrInternal(OperatePresetTourRequest request, PortSet<OperatePresetTourResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginOperatePresetTour(request, callback, null), serviceChannel.EndOperatePresetTour),
                (OperatePresetTourResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Posts RemovePresetTourResponse whole. A failure is posted as the exception, with failed
        /// set before EndCall runs.
        /// </summary>
        private IEnumerator<ITask> RemovePresetTourCcrInternal(RemovePresetTourRequest request, PortSet<RemovePresetTourResponse, Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginRemovePresetTour(request, callback, null), serviceChannel.EndRemovePresetTour),
                (RemovePresetTourResponse result) => resultPort.Post(result),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Unwraps PTZConfiguration just as GetConfigurationsCcrInternal does, so both feed the
        /// same PTZConfiguration[] port type and a receiver can share one handler.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleConfigurationsCcrInternal(GetCompatibleConfigurationsRequest request, PortSet<PTZConfiguration[], Exception> resultPort)
        {
            PTZChannel serviceChannel = PTZChannelFactory.CreateChannel();
            bool failed = false;
            yield return Arbiter.Choice(
                Arbiter.FromIAsyncResult(callback => serviceChannel.BeginGetCompatibleConfigurations(request, callback, null), serviceChannel.EndGetCompatibleConfigurations),
                (GetCompatibleConfigurationsResponse result) => resultPort.Post(result?.PTZConfiguration),
                failureException => { resultPort.Post(failureException); failed = true; });
            EndCall(serviceChannel, failed);
        }

        /// <summary>
        /// Closes the call's channel after a failure too (CloseServiceChannel aborts it only when it
        /// faulted or cannot close): under Mono, aborting a channel aborts the factory's shared
        /// transport, and every later call of this client would fail (e.g. the RemovePreset that
        /// follows a TooManyPresets fault).
        /// </summary>
        private static void EndCall(PTZChannel serviceChannel, bool failed)
        {
            // Hands over the channel after either branch. What happens to a channel in a faulted
            // state is decided inside CloseServiceChannel.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
    }
}
