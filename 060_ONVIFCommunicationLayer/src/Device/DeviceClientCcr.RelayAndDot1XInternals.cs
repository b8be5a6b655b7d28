/*
 * Runs ONVIF device-service operations (relay outputs, auxiliary commands, certificates, 802.1X
 * and 802.11 settings, system URIs) as CCR iterator tasks over WCF Begin/End calls. Every method
 * follows the same path: it gets a DeviceChannel from CreateChannel, starts the call through
 * FromAsync, and yields an Arbiter.Choice, so the iterator suspends until the call completes or
 * fails. The success handler takes the inner payload out of the generated wrapper object and posts
 * it to the caller's PortSet. The failure handler posts the exception to that same PortSet. After
 * the chosen handler runs, the iterator resumes and closes the channel, so callers learn the
 * outcome only from resultPort.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Device;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;
using OnvifServicesLatest;


namespace ONVIFCommunicationLayer.Device
{
    public partial class DeviceClientCcr : IDisposable
    {
        /// <summary>
        /// As a C# iterator, this method builds an enumerator and sends nothing until a CCR
        /// dispatcher advances it. CreateChannel and the Begin call both run on that first advance,
        /// not at the call site.
        /// </summary>
        public IEnumerator<ITask> SetRelayOutputStateCcrInternal(SetRelayOutputStateRequest request, PortSet<SetRelayOutputStateResponse, Exception> resultPort)
        {
            bool failed = false;
            // This invocation gets its own channel reference from CreateChannel and closes it at
            // the end of this same method.
            DeviceChannel serviceChannel = CreateChannel();

            // Arbiter.Choice takes one message from the port that FromAsync returns. That message
            // is either the End result or an Exception, and Choice runs only the matching handler.
            // The iterator does not resume until that handler has run.
            yield return Arbiter.Choice(
                FromAsync<SetRelayOutputStateResponse1>(
                    (callback) => serviceChannel.BeginSetRelayOutputState(request, callback, null),
                    serviceChannel.EndSetRelayOutputState),
                (result) => resultPort.Post(result == null ? null : result.SetRelayOutputStateResponse),
                (failureException) =>
                {
                    // A failure reaches the caller as a message on the Exception side of
                    // resultPort; it is not thrown out of the iterator.
                    resultPort.Post(failureException);
                    failed = true;
                });
            // This line runs after either handler, so the channel is closed on success and on
            // failure alike. Moving the close above the yield would close the channel while the
            // call is still in flight.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// Same shape as SetRelayOutputStateCcrInternal. The reply is taken out of
        /// SendAuxiliaryCommandResponse1 before it is posted.
        /// </summary>
        public IEnumerator<ITask> SendAuxiliaryCommandCcrInternal(SendAuxiliaryCommandRequest request, PortSet<SendAuxiliaryCommandResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<SendAuxiliaryCommandResponse1>(
                    (callback) => serviceChannel.BeginSendAuxiliaryCommand(request, callback, null),
                    serviceChannel.EndSendAuxiliaryCommand),
                (result) => resultPort.Post(result == null ? null : result.SendAuxiliaryCommandResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// The wrapper names are reversed here. The End method returns GetCACertificatesResponse,
        /// and the Certificate array sits in its GetCACertificatesResponse1 property, so resultPort
        /// carries Certificate[] rather than a response object.
        /// </summary>
        public IEnumerator<ITask> GetCACertificatesCcrInternal(GetCACertificatesRequest request, PortSet<Certificate[], Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            // If End returns a response whose array holds three certificates, the port receives
            // that three-element array. If End returns null, the port receives a null array on the
            // success side, so callers must handle null as well as an empty array.
            yield return Arbiter.Choice(
                FromAsync<GetCACertificatesResponse>(
                    (callback) => serviceChannel.BeginGetCACertificates(request, callback, null),
                    serviceChannel.EndGetCACertificates),
                (result) => resultPort.Post(result == null ? null : result.GetCACertificatesResponse1),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// The request goes out unchanged, and the reply is taken from
        /// LoadCertificateWithPrivateKeyResponse1.
        /// </summary>
        public IEnumerator<ITask> LoadCertificateWithPrivateKeyCcrInternal(LoadCertificateWithPrivateKeyRequest request, PortSet<LoadCertificateWithPrivateKeyResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<LoadCertificateWithPrivateKeyResponse1>(
                    (callback) => serviceChannel.BeginLoadCertificateWithPrivateKey(request, callback, null),
                    serviceChannel.EndLoadCertificateWithPrivateKey),
                (result) => resultPort.Post(result == null ? null : result.LoadCertificateWithPrivateKeyResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// Unwraps GetCertificateInformationResponse from its ...Response1 wrapper. A null wrapper
        /// posts null as a success, not an exception.
        /// </summary>
        public IEnumerator<ITask> GetCertificateInformationCcrInternal(GetCertificateInformationRequest request, PortSet<GetCertificateInformationResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<GetCertificateInformationResponse1>(
                    (callback) => serviceChannel.BeginGetCertificateInformation(request, callback, null),
                    serviceChannel.EndGetCertificateInformation),
                (result) => resultPort.Post(result == null ? null : result.GetCertificateInformationResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// Same pattern as the other certificate operations. The payload comes from
        /// LoadCACertificatesResponse1.LoadCACertificatesResponse.
        /// </summary>
        public IEnumerator<ITask> LoadCACertificatesCcrInternal(LoadCACertificatesRequest request, PortSet<LoadCACertificatesResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<LoadCACertificatesResponse1>(
                    (callback) => serviceChannel.BeginLoadCACertificates(request, callback, null),
                    serviceChannel.EndLoadCACertificates),
                (result) => resultPort.Post(result == null ? null : result.LoadCACertificatesResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// This is the first of the 802.1X operations. Create, set, get, list and delete each open
        /// and close their own channel, so a sequence such as create-then-get makes two separate
        /// round trips.
        /// </summary>
        public IEnumerator<ITask> CreateDot1XConfigurationCcrInternal(CreateDot1XConfigurationRequest request, PortSet<CreateDot1XConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<CreateDot1XConfigurationResponse1>(
                    (callback) => serviceChannel.BeginCreateDot1XConfiguration(request, callback, null),
                    serviceChannel.EndCreateDot1XConfiguration),
                (result) => resultPort.Post(result == null ? null : result.CreateDot1XConfigurationResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// The payload is taken from SetDot1XConfigurationResponse1, and a null wrapper posts null
        /// on the success side.
        /// </summary>
        public IEnumerator<ITask> SetDot1XConfigurationCcrInternal(SetDot1XConfigurationRequest request, PortSet<SetDot1XConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<SetDot1XConfigurationResponse1>(
                    (callback) => serviceChannel.BeginSetDot1XConfiguration(request, callback, null),
                    serviceChannel.EndSetDot1XConfiguration),
                (result) => resultPort.Post(result == null ? null : result.SetDot1XConfigurationResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// Returns the single configuration the request asks for, unwrapped from
        /// GetDot1XConfigurationResponse1.
        /// </summary>
        public IEnumerator<ITask> GetDot1XConfigurationCcrInternal(GetDot1XConfigurationRequest request, PortSet<GetDot1XConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<GetDot1XConfigurationResponse1>(
                    (callback) => serviceChannel.BeginGetDot1XConfiguration(request, callback, null),
                    serviceChannel.EndGetDot1XConfiguration),
                (result) => resultPort.Post(result == null ? null : result.GetDot1XConfigurationResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// Like GetCACertificatesCcrInternal, the wrapper names are reversed. The array comes from
        /// GetDot1XConfigurationsResponse.GetDot1XConfigurationsResponse1, so the port carries
        /// Dot1XConfiguration[] directly.
        /// </summary>
        public IEnumerator<ITask> GetDot1XConfigurationsCcrInternal(GetDot1XConfigurationsRequest request, PortSet<Dot1XConfiguration[], Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            // A device with no configurations may yield either an empty array or null here,
            // depending on the reply, and both arrive as success messages.
            yield return Arbiter.Choice(
                FromAsync<GetDot1XConfigurationsResponse>(
                    (callback) => serviceChannel.BeginGetDot1XConfigurations(request, callback, null),
                    serviceChannel.EndGetDot1XConfigurations),
                (result) => resultPort.Post(result == null ? null : result.GetDot1XConfigurationsResponse1),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// The delete reply is unwrapped from DeleteDot1XConfigurationResponse1. Errors from End
        /// are posted, not thrown.
        /// </summary>
        public IEnumerator<ITask> DeleteDot1XConfigurationCcrInternal(DeleteDot1XConfigurationRequest request, PortSet<DeleteDot1XConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<DeleteDot1XConfigurationResponse1>(
                    (callback) => serviceChannel.BeginDeleteDot1XConfiguration(request, callback, null),
                    serviceChannel.EndDeleteDot1XConfiguration),
                (result) => resultPort.Post(result == null ? null : result.DeleteDot1XConfigurationResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// The 802.11 capability query uses the same Choice-then-close sequence and unwraps
        /// GetDot11CapabilitiesResponse.
        /// </summary>
        public IEnumerator<ITask> GetDot11CapabilitiesCcrInternal(GetDot11CapabilitiesRequest request, PortSet<GetDot11CapabilitiesResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<GetDot11CapabilitiesResponse1>(
                    (callback) => serviceChannel.BeginGetDot11Capabilities(request, callback, null),
                    serviceChannel.EndGetDot11Capabilities),
                (result) => resultPort.Post(result == null ? null : result.GetDot11CapabilitiesResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// The status reply is unwrapped from GetDot11StatusResponse1 before posting.
        /// </summary>
        public IEnumerator<ITask> GetDot11StatusCcrInternal(GetDot11StatusRequest request, PortSet<GetDot11StatusResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            yield return Arbiter.Choice(
                FromAsync<GetDot11StatusResponse1>(
                    (callback) => serviceChannel.BeginGetDot11Status(request, callback, null),
                    serviceChannel.EndGetDot11Status),
                (result) => resultPort.Post(result == null ? null : result.GetDot11StatusResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// Another reversed wrapper: ScanAvailableDot11NetworksResponse holds the
        /// Dot11AvailableNetworks array in its ...Response1 property. That array is what the port
        /// receives.
        /// </summary>
        public IEnumerator<ITask> ScanAvailableDot11NetworksCcrInternal(ScanAvailableDot11NetworksRequest request, PortSet<Dot11AvailableNetworks[], Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            // The iterator stays suspended for as long as the scan's End call takes to complete.
            // The channel stays open until then and is closed only after a handler posts.
            yield return Arbiter.Choice(
                FromAsync<ScanAvailableDot11NetworksResponse>(
                    (callback) => serviceChannel.BeginScanAvailableDot11Networks(request, callback, null),
                    serviceChannel.EndScanAvailableDot11Networks),
                (result) => resultPort.Post(result == null ? null : result.ScanAvailableDot11NetworksResponse1),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
        /// <summary>
        /// The attribute only silences a code-analysis rule and changes nothing at run time. The
        /// method name lacks the CcrInternal suffix used elsewhere, although its body follows the
        /// same pattern.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public IEnumerator<ITask> GetSystemUrisResponse(GetSystemUrisRequest request, PortSet<GetSystemUrisResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            // The URIs reply is unwrapped from GetSystemUrisResponse1.GetSystemUrisResponse, and a
            // null wrapper posts null as a success.
            yield return Arbiter.Choice(
                FromAsync<GetSystemUrisResponse1>(
                    (callback) => serviceChannel.BeginGetSystemUris(request, callback, null),
                    serviceChannel.EndGetSystemUris),
                (result) => resultPort.Post(result == null ? null : result.GetSystemUrisResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
            /// <summary>
        /// Same pattern as SetRelayOutputStateCcrInternal: the relay's settings, unwrapped from
        /// SetRelayOutputSettingsResponse1.
        /// </summary>
        public IEnumerator<ITask> SetRelayOutputSettingsCcrInternal(SetRelayOutputSettingsRequest request, PortSet<SetRelayOutputSettingsResponse, Exception> resultPort)
        {
            bool failed = false;
            DeviceChannel serviceChannel = CreateChannel();

            // The order is the same as in every other method here: start the call, wait on the
            // Choice, post the result, then close the channel.
            yield return Arbiter.Choice(
                FromAsync<SetRelayOutputSettingsResponse1>(
                    (callback) => serviceChannel.BeginSetRelayOutputSettings(request, callback, null),
                    serviceChannel.EndSetRelayOutputSettings),
                (result) => resultPort.Post(result == null ? null : result.SetRelayOutputSettingsResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }
}
}
