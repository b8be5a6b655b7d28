/*
 * Exposes device operations as asynchronous CCR calls: relay outputs, auxiliary commands,
 * certificates, IEEE 802.1X and 802.11 settings, and system URIs. Each public method creates a
 * result PortSet and wraps the caller's body object in the matching request message. It then
 * schedules a SafeIterativeTask on DispatcherQueue, which runs CcrHelpers.InvokeWithRetry with
 * that request, the port, the matching *CcrInternal method and the same queue. The method returns
 * the port at once, and the outcome arrives on it later as either the response type or an
 * Exception. DispatcherQueue is shared instance state, used both to schedule work and to pass into
 * the helper.
 */
using System;
using System.Timers;
using Microsoft.Ccr.Core;
using System.ServiceModel;
using ONVIFCommunicationLayer;
using UnitDriverBase;
using OnvifServicesLatest.Device;
using OnvifServicesDevice = OnvifServicesLatest.Device;
using OnvifSchema = OnvifServicesLatest;

namespace ONVIFCommunicationLayer.Device
{
    #region Device management

public partial class DeviceClientCcr : IDisposable
{
     #region Auxiliary Operations
     /// <summary>
     /// The body object goes into a SetRelayOutputSettingsRequest inside the task's lambda, so that
     /// wrapping runs on the dispatcher and not on the caller's thread.
     /// </summary>
     public PortSet<SetRelayOutputSettingsResponse, Exception> SetRelayOutputSettingsCcr(SetRelayOutputSettings request)
     {
         // The port must exist before activation because the lambda captures it. CCR ports queue
         // posted items until a receiver is attached, so a result posted before the caller listens
         // is not lost.
         var resultPort = new PortSet<SetRelayOutputSettingsResponse, Exception>();
         // Arbiter.Activate only enqueues the task, so this method never waits for the device. Any
         // failure has to reach the caller through the Exception side of resultPort, not as a
         // throw from this method.
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<SetRelayOutputSettingsRequest,SetRelayOutputSettingsResponse>(new SetRelayOutputSettingsRequest(request),
             resultPort, SetRelayOutputSettingsCcrInternal, DispatcherQueue)));
         // Callers should attach receivers for both the response and the Exception branch;
         // listening to only one leaves the other outcome unhandled.
         return resultPort;
     }
     
     /// <summary>
     /// Same pattern as the relay settings call. The generic arguments fix
     /// SetRelayOutputStateResponse as the success type, so SetRelayOutputStateCcrInternal must
     /// produce exactly that type.
     /// </summary>
     public PortSet<SetRelayOutputStateResponse, Exception> SetRelayOutputStateCcr(SetRelayOutputState request)
     {
         var resultPort = new PortSet<SetRelayOutputStateResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<SetRelayOutputStateRequest,SetRelayOutputStateResponse>(new SetRelayOutputStateRequest(request),
             resultPort, SetRelayOutputStateCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     /// <summary>
     /// The auxiliary command body is forwarded unchanged inside SendAuxiliaryCommandRequest. Any
     /// validation of its content is left to the internal call or the device.
     /// </summary>
     public PortSet<SendAuxiliaryCommandResponse, Exception> SendAuxiliaryCommandCcr(SendAuxiliaryCommand request)
     {
         var resultPort = new PortSet<SendAuxiliaryCommandResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<SendAuxiliaryCommandRequest,SendAuxiliaryCommandResponse>(new SendAuxiliaryCommandRequest(request),
             resultPort, SendAuxiliaryCommandCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     #endregion
     
     
     
     #region Certificate Handling
     
     /// <summary>
     /// The success type here is the Certificate array itself rather than a response wrapper.
     /// GetCACertificatesCcrInternal must therefore unpack the array, and receivers take
     /// Certificate[] directly.
     /// </summary>
     public PortSet<OnvifSchema.Certificate[], Exception> GetCACertificatesCcr(GetCACertificates request)
     {
         var resultPort = new PortSet<OnvifSchema.Certificate[], Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<GetCACertificatesRequest,OnvifSchema.Certificate[]>(new GetCACertificatesRequest(request),
             resultPort, GetCACertificatesCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// Takes the certificate-with-key array directly instead of a body object. The array is passed
     /// as-is to the LoadCertificateWithPrivateKeyRequest constructor, so a null or empty array is
     /// not rejected here.
     /// </summary>
     public PortSet<LoadCertificateWithPrivateKeyResponse, Exception> LoadCertificateWithPrivateKeyCcr(
         OnvifSchema.CertificateWithPrivateKey[] request)
     {
         var resultPort = new PortSet<LoadCertificateWithPrivateKeyResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<LoadCertificateWithPrivateKeyRequest,
             LoadCertificateWithPrivateKeyResponse>(new LoadCertificateWithPrivateKeyRequest(request),
             resultPort, LoadCertificateWithPrivateKeyCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// Unlike the certificate list call, this one posts the whole
     /// GetCertificateInformationResponse message rather than an unpacked value.
     /// </summary>
     public PortSet<GetCertificateInformationResponse, Exception> GetCertificateInformationCcr(
         GetCertificateInformation request)
     {
         var resultPort = new PortSet<GetCertificateInformationResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<GetCertificateInformationRequest,
                 GetCertificateInformationResponse>(new GetCertificateInformationRequest(request),
             resultPort, GetCertificateInformationCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// The Certificate array is handed straight to the LoadCACertificatesRequest constructor, just
     /// as the private-key variant does. The port carries the LoadCACertificatesResponse message.
     /// </summary>
     public PortSet<LoadCACertificatesResponse, Exception> LoadCACertificatesCcr(
         OnvifSchema.Certificate[] request)
     {
         var resultPort = new PortSet<LoadCACertificatesResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<LoadCACertificatesRequest,
             LoadCACertificatesResponse>(new LoadCACertificatesRequest(request),
             resultPort, LoadCACertificatesCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     #endregion
     
     
     
     #region IEEE 802.1X Configuration
     
     /// <summary>
     /// Creation, update, single fetch and delete in this region all post full response messages.
     /// Only the list call unpacks its result into an array.
     /// </summary>
     public PortSet<CreateDot1XConfigurationResponse, Exception> CreateDot1XConfigurationCcr(
         CreateDot1XConfiguration request)
     {
         var resultPort = new PortSet<CreateDot1XConfigurationResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<CreateDot1XConfigurationRequest,
             CreateDot1XConfigurationResponse>(new CreateDot1XConfigurationRequest(request),
             resultPort, CreateDot1XConfigurationCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// Has the same shape as CreateDot1XConfigurationCcr. Only the request type, response type and
     /// internal method differ.
     /// </summary>
     public PortSet<SetDot1XConfigurationResponse, Exception> SetDot1XConfigurationCcr(
         SetDot1XConfiguration request)
     {
         var resultPort = new PortSet<SetDot1XConfigurationResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<SetDot1XConfigurationRequest,
             SetDot1XConfigurationResponse>(new SetDot1XConfigurationRequest(request),
             resultPort, SetDot1XConfigurationCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// Fetches one configuration. The port carries the GetDot1XConfigurationResponse wrapper, so
     /// receivers must read the configuration out of it.
     /// </summary>
     public PortSet<GetDot1XConfigurationResponse, Exception> GetDot1XConfigurationCcr(
         GetDot1XConfiguration request)
     {
         var resultPort = new PortSet<GetDot1XConfigurationResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<GetDot1XConfigurationRequest,
             GetDot1XConfigurationResponse>(new GetDot1XConfigurationRequest(request),
             resultPort, GetDot1XConfigurationCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// The success type is the Dot1XConfiguration array. A receiver therefore gets the list
     /// directly, and GetDot1XConfigurationsCcrInternal must produce the array rather than the
     /// response message.
     /// </summary>
     public PortSet<OnvifServicesLatest.Dot1XConfiguration[], Exception> GetDot1XConfigurationsCcr(
         OnvifServicesDevice.GetDot1XConfigurations request)
     {
         var resultPort = new PortSet<OnvifServicesLatest.Dot1XConfiguration[], Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<GetDot1XConfigurationsRequest,
             OnvifSchema.Dot1XConfiguration[]>(new GetDot1XConfigurationsRequest(request),
             resultPort, GetDot1XConfigurationsCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// Takes a plain string array instead of a body object and passes it to the
     /// DeleteDot1XConfigurationRequest constructor unchanged. Duplicate or empty entries are not
     /// filtered here.
     /// </summary>
     public PortSet<DeleteDot1XConfigurationResponse, Exception> DeleteDot1XConfigurationCcr(
         string[] request)
     {
         var resultPort = new PortSet<DeleteDot1XConfigurationResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<DeleteDot1XConfigurationRequest,
             DeleteDot1XConfigurationResponse>(new DeleteDot1XConfigurationRequest(request),
             resultPort, DeleteDot1XConfigurationCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     #endregion
     
     
     
     #region IEEE 802.11 Configuration
     /// <summary>
     /// The 802.11 calls follow the same scheduling pattern as the 802.1X calls. Capabilities and
     /// status post their full response messages.
     /// </summary>
     public PortSet<GetDot11CapabilitiesResponse, Exception> GetDot11CapabilitiesCcr(
         GetDot11Capabilities request)
     {
         var resultPort = new PortSet<GetDot11CapabilitiesResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<GetDot11CapabilitiesRequest,
             GetDot11CapabilitiesResponse>(new GetDot11CapabilitiesRequest(request),
             resultPort, GetDot11CapabilitiesCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// Passes the status body through unchanged; its fields are not inspected at this layer.
     /// </summary>
     public PortSet<GetDot11StatusResponse, Exception> GetDot11StatusCcr(
         GetDot11Status request)
     {
         var resultPort = new PortSet<GetDot11StatusResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<GetDot11StatusRequest,
             GetDot11StatusResponse>(new GetDot11StatusRequest(request),
             resultPort, GetDot11StatusCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     
     
     
     /// <summary>
     /// Posts the Dot11AvailableNetworks array directly, so ScanAvailableDot11NetworksCcrInternal
     /// must return the unpacked array.
     /// </summary>
     public PortSet<OnvifServicesLatest.Dot11AvailableNetworks[], Exception> ScanAvailableDot11NetworksCcr(
         OnvifServicesDevice.ScanAvailableDot11Networks request)
     {
         var resultPort = new PortSet<OnvifServicesLatest.Dot11AvailableNetworks[], Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
             CcrHelpers.InvokeWithRetry<ScanAvailableDot11NetworksRequest,
             OnvifSchema.Dot11AvailableNetworks[]>(new ScanAvailableDot11NetworksRequest(request),
             resultPort, ScanAvailableDot11NetworksCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     #endregion



     #region System

     /// <summary>
     /// Follows the same scheduling pattern with the port declared by its explicit type. The port
     /// carries the full GetSystemUrisResponse, and failures arrive as an Exception on the same
     /// port.
     /// </summary>
     public PortSet<GetSystemUrisResponse, Exception> GetSystemUrisCcr(GetSystemUris request)
     {
         PortSet<GetSystemUrisResponse, Exception> resultPort = new PortSet<GetSystemUrisResponse, Exception>();
         Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
               CcrHelpers.InvokeWithRetry<GetSystemUrisRequest, GetSystemUrisResponse>(new GetSystemUrisRequest(request),
                   resultPort, GetSystemUrisCcrInternal, DispatcherQueue)));
         return resultPort;
     }
     #endregion
    }

    #endregion
}
