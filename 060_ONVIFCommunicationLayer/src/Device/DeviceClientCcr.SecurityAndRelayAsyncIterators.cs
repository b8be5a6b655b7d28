/*
 * Exposes fourteen device-service operations as CCR iterator tasks: IP address filter removal,
 * access policy, certificate management, PKCS#10 requests, client certificate mode and relay
 * outputs. Each method casts the supplied channel to the device contract and hands its Begin/End
 * pair to the shared InvokeAsync helper. It then yields an Arbiter.Choice over the port that
 * InvokeAsync returns. The branch that fires either unwraps the generated response wrapper and
 * posts the inner value to the caller's resultPort, or posts the exception there. Callers drive
 * the returned enumerator through the CCR and receive on resultPort to learn the outcome.
 */
using Microsoft.Ccr.Core;
using OnvifDevice = OnvifServicesLatest.Device.Device;
using OnvifServicesLatest.Device;
using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ONVIFCommunicationLayer.Device
{
  public partial class DeviceClientCcr : IDisposable
  {
    /// <summary>
    /// This async operation removes from the device an IPv4 address filter that was previously added using the AddIPAddressFilter command.
    /// </summary>
    public IEnumerator<ITask> RemoveIPAddressFilterAsync(
        DeviceChannel serviceChannel,
        RemoveIPAddressFilterRequest request,
        PortSet<RemoveIPAddressFilterResponse, Exception> resultPort)
    {

      // This check runs only in debug builds. In release builds a null request is passed to
      // BeginRemoveIPAddressFilter as it stands.
      Debug.Assert(request != null);
      // The channel is dereferenced when the EndRemoveIPAddressFilter method group becomes a
      // delegate, during the iterator's first step. A null or non-device channel therefore throws
      // there, and nothing is posted to resultPort.
      Debug.Assert(serviceChannel != null);

      // Local to this iterator; only the exception branch below sets it.
      bool failed = false;

      // Yielding the Choice suspends the iterator until InvokeAsync's port holds a response or an
      // exception. The CCR then runs exactly one of the two handlers, and the iterator ends
      // because nothing follows the yield.
      yield return
          Arbiter.Choice(
            InvokeAsync<RemoveIPAddressFilterResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginRemoveIPAddressFilter(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndRemoveIPAddressFilter),
            delegate(RemoveIPAddressFilterResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.RemoveIPAddressFilterResponse : null);
            },
            delegate(Exception failureException)
            {
              // The exception object is forwarded unchanged to the Exception side of resultPort,
              // so the caller sees exactly what the Choice delivered.
              resultPort.Post(failureException);
              // Set after the caller has already been notified, so the post does not depend on it.
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation returns the discovery and remote user access policy.
    /// </summary>
    public IEnumerator<ITask> GetAccessPolicyAsync(
        DeviceChannel serviceChannel,
        GetAccessPolicyRequest request,
        PortSet<GetAccessPolicyResponse, Exception> resultPort)
    {

      // Like the channel assert below it, this disappears outside debug builds.
      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The Begin call passes null as the async state, so the callback carries no per-call
      // context. If EndGetAccessPolicy hands back a null wrapper, a null GetAccessPolicyResponse
      // is posted on the success side rather than an exception, so callers must test for null.
      yield return
          Arbiter.Choice(
            InvokeAsync<GetAccessPolicyResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginGetAccessPolicy(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndGetAccessPolicy),
            delegate(GetAccessPolicyResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.GetAccessPolicyResponse : null);
            },
            delegate(Exception failureException)
            {
              // A failed policy read reaches the caller only through this post; in that case the
              // success side of resultPort receives nothing.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation sets the device discovery and remote user access policy.
    /// </summary>
    public IEnumerator<ITask> SetAccessPolicyAsync(
        DeviceChannel serviceChannel,
        SetAccessPolicyRequest request,
        PortSet<SetAccessPolicyResponse, Exception> resultPort)
    {

      // Debug-only guard, the same as in the other operations in this class.
      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // Completing this Choice is the caller's only signal that the device accepted or rejected
      // the new policy: one message arrives, on one side of resultPort.
      yield return
          Arbiter.Choice(
            InvokeAsync<SetAccessPolicyResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginSetAccessPolicy(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndSetAccessPolicy),
            delegate(SetAccessPolicyResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.SetAccessPolicyResponse : null);
            },
            delegate(Exception failureException)
            {
              // Transport or service failures of the set call end up here rather than being thrown
              // to the code that started the iterator.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async command creates and returns a certificate signed by the device using an RSA key pair of the device.
    /// </summary>
    public IEnumerator<ITask> CreateCertificateAsync(
        DeviceChannel serviceChannel,
        CreateCertificateRequest request,
        PortSet<CreateCertificateResponse, Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // Only the inner CreateCertificateResponse reaches the caller. The outer
      // CreateCertificateResponse1 returned by EndCreateCertificate is dropped once it has been
      // unwrapped.
      yield return
          Arbiter.Choice(
            InvokeAsync<CreateCertificateResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginCreateCertificate(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndCreateCertificate),
            delegate(CreateCertificateResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.CreateCertificateResponse : null);
            },
            delegate(Exception failureException)
            {
              // On failure no certificate data is posted, so the caller sees either the exception
              // or the unwrapped response, never both.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation requests all certificates supported by a device.
    /// </summary>
    public IEnumerator<ITask> GetCertificatesAsync(
        DeviceChannel serviceChannel,
        GetCertificatesRequest request,
        PortSet<Certificate[], Exception> resultPort)
    {

      // In release builds this assert is compiled out, so a null request is not caught here.
      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The naming is reversed compared with most operations here. EndGetCertificates yields
      // GetCertificatesResponse, and its GetCertificatesResponse1 member is the Certificate array
      // posted to resultPort. A null wrapper posts a null array, which the caller must tell apart
      // from an empty one.
      yield return
          Arbiter.Choice(
            InvokeAsync<GetCertificatesResponse>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginGetCertificates(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndGetCertificates),
            delegate(GetCertificatesResponse result)
            {
              //User callback
              resultPort.Post(result != null ? result.GetCertificatesResponse1 : null);
            },
            delegate(Exception failureException)
            {
              // The caller's Certificate array port stays empty when this branch runs.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation requests the status (enabled/disabled) of all certificates in a device.
    /// </summary>
    public IEnumerator<ITask> GetCertificatesStatusAsync(
        DeviceChannel serviceChannel,
        GetCertificatesStatusRequest request,
        PortSet<CertificateStatus[], Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // As with GetCertificatesAsync, the wrapper is GetCertificatesStatusResponse and its
      // GetCertificatesStatusResponse1 member is the CertificateStatus array. For example, a reply
      // carrying three entries posts that three-element array, and a null wrapper posts null.
      yield return
          Arbiter.Choice(
            InvokeAsync<GetCertificatesStatusResponse>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginGetCertificatesStatus(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndGetCertificatesStatus),
            delegate(GetCertificatesStatusResponse result)
            {
              //User callback
              resultPort.Post(result != null ? result.GetCertificatesStatusResponse1 : null);
            },
            delegate(Exception failureException)
            {
              // The exception goes out on the second port of the CertificateStatus[]/Exception
              // pair.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation is used to indicate which certificates in a device are to be enabled or disabled.
    /// The client only supplies changes to the status, leaving the status of all unmentioned certificates unchanged.
    /// </summary>
    public IEnumerator<ITask> SetCertificatesStatusAsync(
        DeviceChannel serviceChannel,
        SetCertificatesStatusRequest request,
        PortSet<SetCertificatesStatusResponse, Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The request object is sent in a single call, whatever status changes it holds. The caller
      // learns the outcome from one message on resultPort, not one message per certificate.
      yield return
          Arbiter.Choice(
            InvokeAsync<SetCertificatesStatusResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginSetCertificatesStatus(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndSetCertificatesStatus),
            delegate(SetCertificatesStatusResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.SetCertificatesStatusResponse : null);
            },
            delegate(Exception failureException)
            {
              // A failure reports on the whole call; this code does not show which certificates,
              // if any, were changed.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation deletes certificates in a device.
    /// </summary>
    public IEnumerator<ITask> DeleteCertificatesAsync(
        DeviceChannel serviceChannel,
        DeleteCertificatesRequest request,
        PortSet<DeleteCertificatesResponse, Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The deletion result is unwrapped from DeleteCertificatesResponse1. Success means only that
      // the End call returned without an exception reaching this Choice.
      yield return
          Arbiter.Choice(
            InvokeAsync<DeleteCertificatesResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginDeleteCertificates(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndDeleteCertificates),
            delegate(DeleteCertificatesResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.DeleteCertificatesResponse : null);
            },
            delegate(Exception failureException)
            {
              // Any exception delivered through InvokeAsync's port is passed on unchanged.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation is used to request a PKCS#10 CertificateRequest from a device.
    /// </summary>
    public IEnumerator<ITask> GetPkcs10RequestAsync(
        DeviceChannel serviceChannel,
        GetPkcs10RequestRequest request,
        PortSet<GetPkcs10RequestResponse, Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The PKCS#10 reply is taken from the GetPkcs10RequestResponse member of the wrapper and
      // posted as it is; this code does not inspect or decode it.
      yield return
          Arbiter.Choice(
            InvokeAsync<GetPkcs10RequestResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginGetPkcs10Request(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndGetPkcs10Request),
            delegate(GetPkcs10RequestResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.GetPkcs10RequestResponse : null);
            },
            delegate(Exception failureException)
            {
              // On failure no request data is produced, so the caller has only this exception to
              // act on.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation loads client certificates, a client certificate chain, corresponding RSA private key, 
    /// trusted CA certificates and corresponding certificate revocation lists to a device.The uploaded certificates 
    /// will be used for TLS-PSK, TLS 1.x server and client authentication together with IEEE 802.1X features.
    /// </summary>
    public IEnumerator<ITask> LoadCertificatesAsync(
        DeviceChannel serviceChannel,
        LoadCertificatesRequest request,
        PortSet<LoadCertificatesResponse, Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The whole LoadCertificatesRequest goes to the device in one Begin/End round trip. A null
      // wrapper from EndLoadCertificates still counts as success and posts null.
      yield return
          Arbiter.Choice(
            InvokeAsync<LoadCertificatesResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginLoadCertificates(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndLoadCertificates),
            delegate(LoadCertificatesResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.LoadCertificatesResponse : null);
            },
            delegate(Exception failureException)
            {
              // Upload failures are reported here and never thrown past the iterator.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation retrieves the mode of operation for client certificate-based TLS client authentication.
    /// </summary>
    public IEnumerator<ITask> GetClientCertificateModeAsync(
        DeviceChannel serviceChannel,
        GetClientCertificateModeRequest request,
        PortSet<GetClientCertificateModeResponse, Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The mode is read from the GetClientCertificateModeResponse member of the wrapper. A null
      // wrapper posts null instead of a default mode value.
      yield return
          Arbiter.Choice(
            InvokeAsync<GetClientCertificateModeResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginGetClientCertificateMode(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndGetClientCertificateMode),
            delegate(GetClientCertificateModeResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.GetClientCertificateModeResponse : null);
            },
            delegate(Exception failureException)
            {
              // A failed mode query leaves the caller with only this exception.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async operation sets the mode of operation for TLS client authentication.
    /// </summary>
    public IEnumerator<ITask> SetClientCertificateModeAsync(
        DeviceChannel serviceChannel,
        SetClientCertificateModeRequest request,
        PortSet<SetClientCertificateModeResponse, Exception> resultPort)
    {

      // Debug-only guard; release builds pass the channel straight to the casts below.
      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // Mirrors GetClientCertificateModeAsync. The caller receives the
      // SetClientCertificateModeResponse unwrapped from SetClientCertificateModeResponse1, or the
      // exception.
      yield return
          Arbiter.Choice(
            InvokeAsync<SetClientCertificateModeResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginSetClientCertificateMode(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndSetClientCertificateMode),
            delegate(SetClientCertificateModeResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.SetClientCertificateModeResponse : null);
            },
            delegate(Exception failureException)
            {
              // The device's rejection of a new mode, if returned as a fault through InvokeAsync,
              // is forwarded here.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async command requests all relay outputs of the device.
    /// </summary>
    public IEnumerator<ITask> GetRelayOutputsAsync(
        DeviceChannel serviceChannel,
        GetRelayOutputsRequest request,
        PortSet<RelayOutput[], Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // As with the certificate list, EndGetRelayOutputs yields GetRelayOutputsResponse, and its
      // GetRelayOutputsResponse1 member is the RelayOutput array posted to the caller. A device
      // with two relays would yield a two-element array.
      yield return
          Arbiter.Choice(
            InvokeAsync<GetRelayOutputsResponse>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginGetRelayOutputs(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndGetRelayOutputs),
            delegate(GetRelayOutputsResponse result)
            {
              //User callback
              resultPort.Post(result != null ? result.GetRelayOutputsResponse1 : null);
            },
            delegate(Exception failureException)
            {
              // The RelayOutput array side of resultPort receives nothing when this branch runs.
              resultPort.Post(failureException);
              failed = true;
            }
            );
    }

    /// <summary>
    /// This async command sets the parameters of a relay output.
    /// </summary>
    public IEnumerator<ITask> SetRelayOutputSettingsAsync(
        DeviceChannel serviceChannel,
        SetRelayOutputSettingsRequest request,
        PortSet<SetRelayOutputSettingsResponse, Exception> resultPort)
    {

      Debug.Assert(request != null);
      Debug.Assert(serviceChannel != null);

      bool failed = false;

      // The settings request is sent in one call. On success the inner
      // SetRelayOutputSettingsResponse is posted, or null if the wrapper itself was null.
      yield return
          Arbiter.Choice(
            InvokeAsync<SetRelayOutputSettingsResponse1>(
              delegate(AsyncCallback callback)
              {
                ((OnvifDevice)serviceChannel).BeginSetRelayOutputSettings(request,
                    callback,
                    null);
              },
              ((OnvifDevice)serviceChannel).EndSetRelayOutputSettings),
            delegate(SetRelayOutputSettingsResponse1 result)
            {
              //User callback
              resultPort.Post(result != null ? result.SetRelayOutputSettingsResponse : null);
            },
            delegate(Exception failureException)
            {
              // Failures of the relay settings call reach the caller only as this posted
              // exception.
              resultPort.Post(failureException);
              // Set last, after the caller has been notified, as in every other operation here.
              failed = true;
            }
            );
    }

  }
}
