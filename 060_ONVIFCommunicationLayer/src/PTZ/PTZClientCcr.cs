#region Using Directives

using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.PTZ;
using ONVIFCommunicationLayer.ServiceWrappers;
using System;
using System.ServiceModel;
using UnitDriverBase;

#endregion

namespace ONVIFCommunicationLayer.PTZ
{
    /// <summary>
    /// Specifies the CCR communication client for PTZ.
    /// </summary>
    public partial class PTZClientCcr : IDisposable
    {
        #region Fields

        /// <summary>
        /// Set by the first completed Dispose, whether explicit or from the finalizer, and never
        /// cleared afterwards. Once it is true, later Dispose calls do nothing.
        /// </summary>
        private bool m_disposed;

        #endregion

        #region Properties

        /// <summary>
        /// Specifies the ONVIF service connection parameters.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }

        /// <summary>
        /// Specifies the URL of the service location.
        /// </summary>
        public String ServiceAddress { get; set; }

        /// <summary>
        /// Specifies the Dispatcher for CCR.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// Specifies the ChannelFactory for communication with PTZ service.
        /// </summary>
        private ChannelFactory<PTZChannel> PTZChannelFactory { get; set; }

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Creates the instance of CCR communication client for PTZ.
        /// </summary>
        /// <param name="dispatcherQueue">Dispatcher for CCR.</param>
        /// <param name="connectParams">ONVIF service connection parameters.</param>
        /// <param name="serviceAddress">URL of the service location.</param>
        /// <param name="useWSAddressing">Determines whether to add WSAddressing.</param>
        public PTZClientCcr(
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            String serviceAddress,
            Boolean useWSAddressing = false)
        {
            // Every operation activates its task on this queue and passes the same queue on to the
            // retry helper. The first attempt and any retries are therefore all scheduled through
            // it, and it has to remain usable for as long as calls are made on this client.
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            // This is read here only to build the factory below. Later assignments change the
            // property value but not the endpoint the factory was created for.
            ServiceAddress = serviceAddress;
            // The channel factory is built once, here, from the connection parameters, address and
            // addressing flag given at construction. It lives until Dispose closes it.
            // ConnectParams and ServiceAddress stay publicly settable, but assigning them later
            // does not rebuild the factory. Changing the target therefore means creating a new
            // client instance.
            PTZChannelFactory = ClientBuilder.BuildChannelFactory<PTZChannel>(
                ConnectParams,
                ServiceAddress,
                useWSAddressing);
        }

        /// <summary>
        /// Destructor method.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs before SuppressFinalize. If closing the factory throws (WCF can
            // throw when closing a faulted channel factory), SuppressFinalize is not reached and
            // the flag is not set. The finalizer then still runs later and marks the instance
            // disposed through the false path, without touching the factory.
            Dispose(true);
            // The factory has already been handled on the explicit path, so the finalizer pass is
            // skipped. The object can then be reclaimed without an extra collection cycle.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the ChannelFactory.
        /// </summary>
        /// <param name="disposing">Determines whether to close the ChannelFactory.</param>
        private void Dispose(Boolean disposing)
        {
            // This guard makes repeated Dispose calls harmless. Only the first completed call can
            // close the factory, so Close is never called twice on it.
            if (!m_disposed)
            {
                // The factory is closed only on an explicit Dispose call. When called from the
                // finalizer, disposing is false and the factory is left alone, because another
                // managed object may already have been finalized when this one is. The null check
                // means a missing factory is simply skipped rather than dereferenced.
                if (disposing && PTZChannelFactory != null)
                    PTZChannelFactory.Close();
            }

            // The flag is set outside the guard and on both paths, so it ends up true after any
            // completed Dispose, explicit or from the finalizer. A second call finds it already
            // true and skips the close.
            m_disposed = true;
        }

        /// <summary>
        /// Destructor method.
        /// </summary>
        ~PTZClientCcr()
        {
            // This runs only when Dispose was never called, or when it threw before
            // SuppressFinalize. It passes false, so the factory is never closed from the finalizer
            // thread and only the disposed flag gets set.
            Dispose(false);
        }

        #endregion

        #region Methods

        #region GetServiceCapabilities

        /// <summary>
        /// This operation returns the capabilities of the PTZ service. The result is 
        /// returned in a typed answer.
        /// </summary>
        /// <param name="request">The capabilities request message.</param>
        public PortSet<GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(
            GetServiceCapabilities request)
        {
            // Specify response port.
            PortSet<GetServiceCapabilitiesResponse, Exception> resultPort =
                new PortSet<GetServiceCapabilitiesResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetServiceCapabilitiesRequest, GetServiceCapabilitiesResponse>(
                    new GetServiceCapabilitiesRequest(request),
                    resultPort,
                    GetServiceCapabilitiesCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetNodes

        /// <summary>
        /// Operation to request the available PTZ nodes.
        /// </summary>
        /// <param name="request">The PTZ node request message.</param>
        public PortSet<PTZNode[], Exception> GetNodesCcr(
            GetNodes request)
        {
            // Specify response port.
            PortSet<PTZNode[], Exception> resultPort =
                new PortSet<PTZNode[], Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetNodesRequest, PTZNode[]>(
                    new GetNodesRequest(request),
                    resultPort,
                    GetNodesCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetNode

        /// <summary>
        /// Operation to request a specific PTZ node.
        /// </summary>
        /// <param name="request">The request for PTZ node.</param>
        public PortSet<GetNodeResponse, Exception> GetNodeCcr(
            GetNode request)
        {
            // Specify response port.
            PortSet<GetNodeResponse, Exception> resultPort =
                new PortSet<GetNodeResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetNodeRequest, GetNodeResponse>(
                    new GetNodeRequest(request),
                    resultPort,
                    GetNodeCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetConfiguartion

        /// <summary>
        /// The device shall issue PTZ configurations as defined by PTZConfiguration.
        /// </summary>
        /// <param name="request">The request for PTZ configuration.</param>
        public PortSet<GetConfigurationResponse, Exception> GetConfigurationCcr(
            GetConfiguration request)
        {
            // Specify response port.
            PortSet<GetConfigurationResponse, Exception> resultPort =
                new PortSet<GetConfigurationResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetConfigurationRequest, GetConfigurationResponse>(
                    new GetConfigurationRequest(request),
                    resultPort,
                    GetConfigurationCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetConfigurations

        /// <summary>
        /// The device shall issue PTZ configurations as defined by PTZConfiguration.
        /// </summary>
        /// <param name="request">The configurations request of the PTZ service.</param>
        public PortSet<PTZConfiguration[], Exception> GetConfigurationsCcr(
            GetConfigurations request)
        {
            // Specify response port.
            PortSet<PTZConfiguration[], Exception> resultPort =
                new PortSet<PTZConfiguration[], Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetConfigurationsRequest, PTZConfiguration[]>(
                    new GetConfigurationsRequest(request),
                    resultPort,
                    GetConfigurationsCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region SetConfiguration

        /// <summary>
        /// The SetConfiguration command sets the requested Node reference token associated 
        /// with the PTZConfiguration itself.
        /// </summary>
        /// <param name="request">The configuration request of the PTZ service.</param>
        public PortSet<SetConfigurationResponse, Exception> SetConfigurationCcr(
            SetConfiguration request)
        {
            // Specify response port.
            PortSet<SetConfigurationResponse, Exception> resultPort =
                new PortSet<SetConfigurationResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<SetConfigurationRequest, SetConfigurationResponse>(
                    new SetConfigurationRequest(request),
                    resultPort,
                    SetConfigurationCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetConfigurationOptions

        /// <summary>
        /// Operation to request all the available PTZConfigurationOptions. If a token parameter 
        /// is supplied then the options shall only apply to the specified PTZConfiguration. 
        /// The options MAY differ depending on whether the PTZConfiguration is already used by 
        /// a certain profile.
        /// </summary>
        /// <param name="request">The configuration options request.</param>
        public PortSet<GetConfigurationOptionsResponse, Exception> GetConfigurationOptionsCcr(
            GetConfigurationOptions request)
        {
            // Specify response port.
            PortSet<GetConfigurationOptionsResponse, Exception> resultPort =
                new PortSet<GetConfigurationOptionsResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetConfigurationOptionsRequest, GetConfigurationOptionsResponse>(
                    new GetConfigurationOptionsRequest(request),
                    resultPort,
                    GetConfigurationOptionsCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region SendAuxiliaryCommand

        /// <summary>
        /// Operation to send auxiliary commands to the PTZ device.
        /// </summary>
        /// <param name="request">The auxiliary command request.</param>
        public PortSet<SendAuxiliaryCommandResponse, Exception> SendAuxiliaryCommandCcr(
            SendAuxiliaryCommand request)
        {
            // Specify response port.
            PortSet<SendAuxiliaryCommandResponse, Exception> resultPort =
                new PortSet<SendAuxiliaryCommandResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<SendAuxiliaryCommandRequest, SendAuxiliaryCommandResponse>(
                    new SendAuxiliaryCommandRequest(request),
                    resultPort,
                    SendAuxiliaryCommandCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetPresets

        /// <summary>
        /// Operation to request the saved presets.
        /// </summary>
        /// <param name="request">The request for PTZ presets.</param>
        public PortSet<PTZPreset[], Exception> GetPresetsCcr(
            GetPresets request)
        {
            // Specify response port.
            PortSet<PTZPreset[], Exception> resultPort =
                new PortSet<PTZPreset[], Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetPresetsRequest, PTZPreset[]>(
                    new GetPresetsRequest(request),
                    resultPort,
                    GetPresetsCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region SetPreset

        /// <summary>
        /// Operation to save the current position as a preset.
        /// </summary>
        /// <param name="request">The PTZ preset request.</param>
        public PortSet<SetPresetResponse, Exception> SetPresetCcr(
            SetPreset request)
        {
            // Specify response port.
            PortSet<SetPresetResponse, Exception> resultPort =
                new PortSet<SetPresetResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<SetPresetRequest, SetPresetResponse>(
                    new SetPresetRequest(request),
                    resultPort,
                    SetPresetCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region RemovePreset

        /// <summary>
        /// Operation to remove a preset.
        /// </summary>
        /// <param name="request">The remove preset request.</param>
        public PortSet<RemovePresetResponse, Exception> RemovePresetCcr(
            RemovePreset request)
        {
            // Specify response port.
            PortSet<RemovePresetResponse, Exception> resultPort =
                new PortSet<RemovePresetResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<RemovePresetRequest, RemovePresetResponse>(
                    new RemovePresetRequest(request),
                    resultPort,
                    RemovePresetCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GotoPreset

        /// <summary>
        /// Operation to go to a saved preset position.
        /// </summary>
        /// <param name="request">The request for a preset.</param>
        public PortSet<GotoPresetResponse, Exception> GotoPresetCcr(
            GotoPreset request)
        {
            // Specify response port.
            PortSet<GotoPresetResponse, Exception> resultPort =
                new PortSet<GotoPresetResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GotoPresetRequest, GotoPresetResponse>(
                    new GotoPresetRequest(request),
                    resultPort,
                    GotoPresetCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GotoHomePosition

        /// <summary>
        /// Operation to go to the home position of the specified PTZ Node.
        /// </summary>
        /// <param name="request">The request for the home position.</param>
        public PortSet<GotoHomePositionResponse, Exception> GotoHomePositionCcr(
            GotoHomePosition request)
        {
            // Specify response port.
            PortSet<GotoHomePositionResponse, Exception> resultPort =
                new PortSet<GotoHomePositionResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GotoHomePositionRequest, GotoHomePositionResponse>(
                    new GotoHomePositionRequest(request),
                    resultPort,
                    GotoHomePositionCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region SetHomePosition

        /// <summary>
        /// Operation to save current position as the home position. The 
        /// SetHomePosition command returns with a failure if the "home" 
        /// position is fixed and cannot be overwritten. If the 
        /// SetHomePosition is successful, it is possible to recall the 
        /// Home Position by calling GotoHomePosition.
        /// </summary>
        /// <param name="request">The request for setting the home position.</param>
        public PortSet<SetHomePositionResponse, Exception> SetHomePositionCcr(
            SetHomePosition request)
        {
            // Specify response port.
            PortSet<SetHomePositionResponse, Exception> resultPort =
                new PortSet<SetHomePositionResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<SetHomePositionRequest, SetHomePositionResponse>(
                    new SetHomePositionRequest(request),
                    resultPort,
                    SetHomePositionCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region ContinuousMove

        /// <summary>
        /// Operation for Continuous Move.
        /// </summary>
        /// <param name="request">The request for continuous move.</param>
        public PortSet<ContinuousMoveResponse, Exception> ContinuousMoveCcr(
            ContinuousMove request)
        {
            // Specify response port.
            PortSet<ContinuousMoveResponse, Exception> resultPort =
                new PortSet<ContinuousMoveResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<ContinuousMoveRequest, ContinuousMoveResponse>(
                    new ContinuousMoveRequest(request),
                    resultPort,
                    ContinuousMoveCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region RelativeMove

        /// <summary>
        /// Operation for Relative Move.
        /// </summary>
        /// <param name="request">The request for relative move.</param>
        public PortSet<RelativeMoveResponse, Exception> RelativeMoveCcr(
            RelativeMove request)
        {
            // Specify response port.
            PortSet<RelativeMoveResponse, Exception> resultPort =
                new PortSet<RelativeMoveResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<RelativeMoveRequest, RelativeMoveResponse>(
                    new RelativeMoveRequest(request),
                    resultPort,
                    RelativeMoveCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetStatus

        /// <summary>
        /// Operation to request PTZ status for the MediaProfile.
        /// </summary>
        /// <param name="request">The request for status.</param>
        public PortSet<GetStatusResponse, Exception> GetStatusCcr(
            GetStatus request)
        {
            // Specify response port.
            PortSet<GetStatusResponse, Exception> resultPort =
                new PortSet<GetStatusResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetStatusRequest, GetStatusResponse>(
                    new GetStatusRequest(request),
                    resultPort,
                    GetStatusCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region AbsoluteMove

        /// <summary>
        /// Operation for Absolute Move.
        /// </summary>
        /// <param name="request">The request for absolute move.</param>
        public PortSet<AbsoluteMoveResponse, Exception> AbsoluteMoveCcr(
            AbsoluteMove request)
        {
            // Specify response port.
            PortSet<AbsoluteMoveResponse, Exception> resultPort =
                new PortSet<AbsoluteMoveResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<AbsoluteMoveRequest, AbsoluteMoveResponse>(
                    new AbsoluteMoveRequest(request),
                    resultPort,
                    AbsoluteMoveCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region Stop

        /// <summary>
        /// Operation to Stop PTZ.
        /// </summary>
        /// <param name="request">The request for stopping the PTZ movement.</param>
        public PortSet<StopResponse, Exception> StopCcr(
            Stop request)
        {
            // Specify response port.
            PortSet<StopResponse, Exception> resultPort =
                new PortSet<StopResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<StopRequest, StopResponse>(
                    new StopRequest(request),
                    resultPort,
                    StopCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetPresetTours

        /// <summary>
        /// Operation to request the preset tours.
        /// </summary>
        /// <param name="request">The request for preset tours.</param>
        public PortSet<PresetTour[], Exception> GetPresetToursCcr(
            GetPresetTours request)
        {
            // Specify response port.
            PortSet<PresetTour[], Exception> resultPort =
                new PortSet<PresetTour[], Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetPresetToursRequest, PresetTour[]>(
                    new GetPresetToursRequest(request),
                    resultPort,
                    GetPresetToursCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetPresetTour

        /// <summary>
        /// Operation to request a specific PresetTour.
        /// </summary>
        /// <param name="request">The request for a preset tour.</param>
        public PortSet<GetPresetTourResponse, Exception> GetPresetTourCcr(
            GetPresetTour request)
        {
            // Specify response port.
            PortSet<GetPresetTourResponse, Exception> resultPort =
                new PortSet<GetPresetTourResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetPresetTourRequest, GetPresetTourResponse>(
                    new GetPresetTourRequest(request),
                    resultPort,
                    GetPresetTourCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetPresetTourOptions

        /// <summary>
        /// Operation to request the options for the PTZConfiguration related commands for PresetTours.
        /// If the PresetTour parameter is specified, the device shall return the options for this 
        /// specific PresetTour. If the profile parameter is specified,
        /// the could return additional configuration options that are compatible with 
        /// the given profile. When called without any parameter the device
        /// SHALL return all available options. Note that the options message 
        /// MAY vary depending on whether PTZ Node is in use by a PresetTour or not.
        /// </summary>
        /// <param name="request">The request for preset tour options.</param>
        public PortSet<GetPresetTourOptionsResponse, Exception> GetPresetTourOptionsCcr(
            GetPresetTourOptions request)
        {
            // Specify response port.
            PortSet<GetPresetTourOptionsResponse, Exception> resultPort =
                new PortSet<GetPresetTourOptionsResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetPresetTourOptionsRequest, GetPresetTourOptionsResponse>(
                    new GetPresetTourOptionsRequest(request),
                    resultPort,
                    GetPresetTourOptionsCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region CreatePresetTour

        /// <summary>
        /// Operation to create a preset tour.
        /// </summary>
        /// <param name="request">The request for creating a preset tour.</param>
        public PortSet<CreatePresetTourResponse, Exception> CreatePresetTourCcr(
            CreatePresetTour request)
        {
            // Specify response port.
            PortSet<CreatePresetTourResponse, Exception> resultPort =
                new PortSet<CreatePresetTourResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<CreatePresetTourRequest, CreatePresetTourResponse>(
                    new CreatePresetTourRequest(request),
                    resultPort,
                    CreatePresetTourCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region ModifyPresetTour

        /// <summary>
        /// Operation to modify a preset tour.
        /// </summary>
        /// <param name="request">The request for modifying a preset tour.</param>
        public PortSet<ModifyPresetTourResponse, Exception> ModifyPresetTourCcr(
            ModifyPresetTour request)
        {
            // Specify response port.
            PortSet<ModifyPresetTourResponse, Exception> resultPort =
                new PortSet<ModifyPresetTourResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<ModifyPresetTourRequest, ModifyPresetTourResponse>(
                    new ModifyPresetTourRequest(request),
                    resultPort,
                    ModifyPresetTourCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region OperatePresetTour

        /// <summary>
        /// Operation to operate a preset tour.
        /// </summary>
        /// <param name="request">The request for operating a preset tour.</param>
        public PortSet<OperatePresetTourResponse, Exception> OperatePresetTourCcr(
            OperatePresetTour request)
        {
            // Specify response port.
            PortSet<OperatePresetTourResponse, Exception> resultPort =
                new PortSet<OperatePresetTourResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<OperatePresetTourRequest, OperatePresetTourResponse>(
                    new OperatePresetTourRequest(request),
                    resultPort,
                    OperatePresetTourCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region RemovePresetTour

        /// <summary>
        /// Operation to remove a preset tour.
        /// </summary>
        /// <param name="request">The request for removing a preset tour.</param>
        public PortSet<RemovePresetTourResponse, Exception> RemovePresetTourCcr(
            RemovePresetTour request)
        {
            // Specify response port.
            PortSet<RemovePresetTourResponse, Exception> resultPort =
                new PortSet<RemovePresetTourResponse, Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<RemovePresetTourRequest, RemovePresetTourResponse>(
                    new RemovePresetTourRequest(request),
                    resultPort,
                    RemovePresetTourCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #region GetCompatibleConfigurations

        /// <summary>
        /// Operation to request the compatible configuration list.
        /// </summary>
        /// <param name="request">The request for compatible configurations.</param>
        public PortSet<PTZConfiguration[], Exception> GetCompatibleConfigurationsCcr(
            GetCompatibleConfigurations request)
        {
            // Specify response port.
            PortSet<PTZConfiguration[], Exception> resultPort =
                new PortSet<PTZConfiguration[], Exception>();

            // Activate task with retry handling.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetCompatibleConfigurationsRequest, PTZConfiguration[]>(
                    new GetCompatibleConfigurationsRequest(request),
                    resultPort,
                    GetCompatibleConfigurationsCcrInternal,
                    DispatcherQueue)));

            // Return port.
            return resultPort;
        }

        #endregion

        #endregion
    }
}
