/*
 * Wraps fourteen device operations as CCR iterators that a dispatcher steps through: default
 * gateway, zero configuration, IP address filters, access policy and certificates. Every iterator
 * follows one path. It gets a channel from GetService, and if that throws, it posts the exception
 * to the caller's PortSet and ends without yielding. Otherwise it yields one task built by
 * Arbiter.FromAsyncPattern from the matching Begin and End pair of the Device contract and the
 * caller's request. Failures of that asynchronous call go to the same Exception side of the port,
 * so both kinds of failure arrive on one PortSet.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using CommonInterfaces;
using OnvifServicesVer11.OnvifServiceReferencesVer11;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    /// <summary>
    /// Asynchronous programming model using CCR iterators for DeviceClientCcr 
    /// </summary>
    public partial class DeviceClientCcr : IDisposable
    {
        #region NetworkDefaultGateway methods

        /// <summary>
        /// Iterator for asynchronous call of GetNetworkDefaultGateway witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">GetNetworkDefaultGatewayRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> GetNetworkDefaultGateway(PortSet<GetNetworkDefaultGatewayResponse, Exception> resultPort, GetNetworkDefaultGatewayRequest request)
        {
            // The flag carries the outcome of the try block to the code after it, because C#
            // forbids a yield return inside a try block that has a catch clause; the channel
            // lookup is guarded here and the yield placed outside.
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                // Runs on the first MoveNext, not when GetNetworkDefaultGateway is called, because
                // an iterator body is deferred until enumeration; a channel problem therefore
                // surfaces only once the iterator is started.
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                // A failed lookup is posted to the Exception side of the port instead of being
                // rethrown, so the caller receives it like a failure of the remote call. Example:
                // if GetService throws, the port receives that exception, the flag becomes true,
                // and the enumeration ends with zero tasks yielded.
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // The single yielded task pairs BeginGetNetworkDefaultGateway with
                // EndGetNetworkDefaultGateway for this request, and the cast to Device exposes
                // that pair on the channel. The cast runs outside the try, so an exception from it
                // leaves through MoveNext instead of reaching resultPort.
                yield return Arbiter.FromAsyncPattern<GetNetworkDefaultGatewayRequest, GetNetworkDefaultGatewayResponse>(
                            ((Device)serviceChannel).BeginGetNetworkDefaultGateway, ((Device)serviceChannel).EndGetNetworkDefaultGateway,
                            request,
                            (failureException) => 
                            {
                                // The lambda captures resultPort and the local flag, so both stay
                                // reachable if the failure handler runs after the iterator has
                                // yielded.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of SetNetworkDefaultGateway witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">SetNetworkDefaultGatewayRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> SetNetworkDefaultGateway(PortSet<SetNetworkDefaultGatewayResponse, Exception> resultPort, SetNetworkDefaultGatewayRequest request)
        {
            // Same guard as the getter: the flag lets the yield sit outside the try/catch that
            // surrounds the channel lookup.
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            // Only a successful lookup reaches the yield; otherwise control falls through and the
            // enumeration finishes with no task for this call.
            if (!failed)
            {
                // The request object is handed unchanged to BeginSetNetworkDefaultGateway; its
                // content is neither inspected nor validated here.
                yield return Arbiter.FromAsyncPattern<SetNetworkDefaultGatewayRequest, SetNetworkDefaultGatewayResponse>(
                            ((Device)serviceChannel).BeginSetNetworkDefaultGateway, ((Device)serviceChannel).EndSetNetworkDefaultGateway,
                            request,
                            (failureException) => 
                            {
                                // Forwards an exception from the asynchronous set operation to the
                                // caller, the same port that receives lookup failures.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }
        
        #endregion // NetworkDefaultGateway methods

        #region ZeroConfiguration methods

        /// <summary>
        /// Iterator for asynchronous call of GetZeroConfiguration witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">GetZeroConfigurationRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> GetZeroConfiguration(PortSet<GetZeroConfigurationResponse, Exception> resultPort, GetZeroConfigurationRequest request)
        {
            // The channel is a local of this enumeration, so each call to GetZeroConfiguration
            // asks GetService again and keeps no channel in the instance.
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                // Posting instead of throwing keeps the error on the caller's PortSet; a throw
                // here would escape through MoveNext and the caller would never see it on the
                // port.
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // The generic arguments must match the request and response types of the Begin and
                // End pair; the response type is also the first type of resultPort, which ties the
                // port to this one operation.
                yield return Arbiter.FromAsyncPattern<GetZeroConfigurationRequest, GetZeroConfigurationResponse>(
                            ((Device)serviceChannel).BeginGetZeroConfiguration, ((Device)serviceChannel).EndGetZeroConfiguration,
                            request,
                            (failureException) => 
                            {
                                // Failures of the zero-configuration query reach the caller here,
                                // on the same Exception side as a failed channel lookup.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of SetZeroConfiguration witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">SetZeroConfigurationRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> SetZeroConfiguration(PortSet<SetZeroConfigurationResponse, Exception> resultPort, SetZeroConfigurationRequest request)
        {
            // Local flag and channel, reset on every enumeration; running the iterator twice
            // performs the lookup twice.
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                // Reports the lookup failure; after this the flag skips the yield, so
                // BeginSetZeroConfiguration is never started on an unusable channel.
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // The request goes to BeginSetZeroConfiguration as given, and
                // EndSetZeroConfiguration completes the same call on the same channel, so both
                // delegates must come from one channel instance.
                yield return Arbiter.FromAsyncPattern<SetZeroConfigurationRequest, SetZeroConfigurationResponse>(
                            ((Device)serviceChannel).BeginSetZeroConfiguration, ((Device)serviceChannel).EndSetZeroConfiguration,
                            request,
                            (failureException) => 
                            {
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        #endregion // ZeroConfiguration methods

        #region IPAddressFilter methods

        /// <summary>
        /// Iterator for asynchronous call of GetIPAddressFilter witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">GetIPAddressFilterRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> GetIPAddressFilter(PortSet<GetIPAddressFilterResponse, Exception> resultPort, GetIPAddressFilterRequest request)
        {
            // Same guard for the address-filter query: the flag separates channel lookup, which
            // may fail synchronously, from the asynchronous call, which is yielded.
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                // Any exception type from GetService is caught, because the catch takes the base
                // Exception.
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // One task is yielded and nothing follows it, so the iterator completes once the
                // dispatcher resumes it after this task.
                yield return Arbiter.FromAsyncPattern<GetIPAddressFilterRequest, GetIPAddressFilterResponse>(
                            ((Device)serviceChannel).BeginGetIPAddressFilter, ((Device)serviceChannel).EndGetIPAddressFilter,
                            request,
                            (failureException) => 
                            {
                                // The exception passed to this handler comes from the asynchronous
                                // address-filter query and is posted without wrapping.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of SetIPAddressFilter witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">SetIPAddressFilterRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> SetIPAddressFilter(PortSet<SetIPAddressFilterResponse, Exception> resultPort, SetIPAddressFilterRequest request)
        {
            // The flag makes the yield conditional without placing it inside the try block, which
            // the language does not allow.
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // Pairs BeginSetIPAddressFilter and EndSetIPAddressFilter with the caller's
                // request; the Set, Add and Remove variants differ only in this pair and the type
                // arguments.
                yield return Arbiter.FromAsyncPattern<SetIPAddressFilterRequest, SetIPAddressFilterResponse>(
                            ((Device)serviceChannel).BeginSetIPAddressFilter, ((Device)serviceChannel).EndSetIPAddressFilter,
                            request,
                            (failureException) => 
                            {
                                // Sends a failure of the set operation to the caller's port.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of AddIPAddressFilter witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">AddIPAddressFilterRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> AddIPAddressFilter(PortSet<AddIPAddressFilterResponse, Exception> resultPort, AddIPAddressFilterRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                // A failure here means no filter is added; the exception is posted and the add
                // request is never sent.
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // Builds the asynchronous add task from BeginAddIPAddressFilter and
                // EndAddIPAddressFilter; the request instance is passed through untouched.
                yield return Arbiter.FromAsyncPattern<AddIPAddressFilterRequest, AddIPAddressFilterResponse>(
                            ((Device)serviceChannel).BeginAddIPAddressFilter, ((Device)serviceChannel).EndAddIPAddressFilter,
                            request,
                            (failureException) => 
                            {
                                // Failures of the add call share the Exception side of the port
                                // with lookup failures, so the caller cannot tell them apart by
                                // port alone.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of RemoveIPAddressFilter witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">RemoveIPAddressFilterRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> RemoveIPAddressFilter(PortSet<RemoveIPAddressFilterResponse, Exception> resultPort, RemoveIPAddressFilterRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                // Looked up per call like the other iterators; the channel is not stored after
                // this method finishes.
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // Builds the remove task from BeginRemoveIPAddressFilter and
                // EndRemoveIPAddressFilter with the caller's request.
                yield return Arbiter.FromAsyncPattern<RemoveIPAddressFilterRequest, RemoveIPAddressFilterResponse>(
                            ((Device)serviceChannel).BeginRemoveIPAddressFilter, ((Device)serviceChannel).EndRemoveIPAddressFilter,
                            request,
                            (failureException) => 
                            {
                                // A failure of the remove call is posted here to the caller's
                                // Exception port.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }
        #endregion // IPAddressFilter methods

        #region AccessPolicy methods

        /// <summary>
        /// Iterator for asynchronous call of GetAccessPolicy witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">GetAccessPolicyRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> GetAccessPolicy(PortSet<GetAccessPolicyResponse, Exception> resultPort, GetAccessPolicyRequest request)
        {
            // Same two-phase shape: a synchronous, guarded channel lookup, then one yielded
            // asynchronous call.
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // The access-policy query is issued through BeginGetAccessPolicy and completed
                // with EndGetAccessPolicy on the same cast channel.
                yield return Arbiter.FromAsyncPattern<GetAccessPolicyRequest, GetAccessPolicyResponse>(
                            ((Device)serviceChannel).BeginGetAccessPolicy, ((Device)serviceChannel).EndGetAccessPolicy,
                            request,
                            (failureException) => 
                            {
                                // Posts a failure of the policy query to the caller.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of SetAccessPolicy witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">SetAccessPolicyRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> SetAccessPolicy(PortSet<SetAccessPolicyResponse, Exception> resultPort, SetAccessPolicyRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                // If no channel is available, the policy is left untouched, since the set request
                // is only sent after a successful lookup.
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // Sends the caller's SetAccessPolicyRequest unchanged through the Begin and End
                // pair of the Device contract.
                yield return Arbiter.FromAsyncPattern<SetAccessPolicyRequest, SetAccessPolicyResponse>(
                            ((Device)serviceChannel).BeginSetAccessPolicy, ((Device)serviceChannel).EndSetAccessPolicy,
                            request,
                            (failureException) => 
                            {
                                // Failures of the policy update reach the caller here.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        #endregion // AccessPolicy methods

        #region Device Certificates

        /// <summary>
        /// Iterator for asynchronous call of CreateCertificate witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">CreateCertificateRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> CreateCertificate(PortSet<CreateCertificateResponse, Exception> resultPort, CreateCertificateRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                // Certificate creation starts only after a channel is obtained; a failed lookup
                // ends the iterator before any request is sent.
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // Wraps BeginCreateCertificate and EndCreateCertificate with the request, the same
                // single-task pattern as every other operation here.
                yield return Arbiter.FromAsyncPattern<CreateCertificateRequest, CreateCertificateResponse>(
                            ((Device)serviceChannel).BeginCreateCertificate, ((Device)serviceChannel).EndCreateCertificate,
                            request,
                            (failureException) => 
                            {
                                // A failure of certificate creation goes to the caller's Exception
                                // port.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of GetCertificates witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">GetCertificatesRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> GetCertificates(PortSet<GetCertificatesResponse, Exception> resultPort, GetCertificatesRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                // Deferred like the others: GetService runs when the dispatcher first advances
                // this iterator, not when GetCertificates is called.
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // The query for certificates uses BeginGetCertificates and EndGetCertificates; the
                // response type also types the first branch of resultPort.
                yield return Arbiter.FromAsyncPattern<GetCertificatesRequest, GetCertificatesResponse>(
                            ((Device)serviceChannel).BeginGetCertificates, ((Device)serviceChannel).EndGetCertificates,
                            request,
                            (failureException) => 
                            {
                                // Posts a failure of the certificate query to the caller.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of GetCertificatesStatus witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">GetCertificatesStatusRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> GetCertificatesStatus(PortSet<GetCertificatesStatusResponse, Exception> resultPort, GetCertificatesStatusRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // Wraps BeginGetCertificatesStatus and EndGetCertificatesStatus around the
                // caller's request.
                yield return Arbiter.FromAsyncPattern<GetCertificatesStatusRequest, GetCertificatesStatusResponse>(
                            ((Device)serviceChannel).BeginGetCertificatesStatus, ((Device)serviceChannel).EndGetCertificatesStatus,
                            request,
                            (failureException) => 
                            {
                                // A failure of the status query reaches the caller here.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        /// <summary>
        /// Iterator for asynchronous call of SetCertificatesStatus witch takes exception port as argument
        /// </summary>
        /// <param name="resultPort">callback port name</param>
        /// <param name="request">SetCertificatesStatusRequest</param>
        /// <returns>IEnumerator<ITask></returns>
        public IEnumerator<ITask> SetCertificatesStatus(PortSet<SetCertificatesStatusResponse, Exception> resultPort, SetCertificatesStatusRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            try
            {
                // Last of the certificate iterators, with the same guard: a failed lookup is
                // posted and the status change is never sent.
                serviceChannel = GetService();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
                failed = true;
            }
            if (!failed)
            {
                // Sends the caller's SetCertificatesStatusRequest through
                // BeginSetCertificatesStatus and EndSetCertificatesStatus as one yielded task.
                yield return Arbiter.FromAsyncPattern<SetCertificatesStatusRequest, SetCertificatesStatusResponse>(
                            ((Device)serviceChannel).BeginSetCertificatesStatus, ((Device)serviceChannel).EndSetCertificatesStatus,
                            request,
                            (failureException) => 
                            {
                                // A failure of the status update goes to the caller's Exception
                                // port, like every other failure in these iterators.
                                resultPort.Post(failureException);
                                failed = true;
                            });
            }
        }

        #endregion Device Certificates
    }
}
