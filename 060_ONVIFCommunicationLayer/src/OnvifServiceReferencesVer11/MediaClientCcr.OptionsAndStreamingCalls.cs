using System;
using Microsoft.Ccr.Core;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Collections.Generic;
using UnitDriverBase;
using ExceptionManagement = UnitDriverCommon.ExceptionManagement;
using Helpers = UnitDriverBase.CcrHelpers;
using OnvifServicesVer11.OnvifServiceReferencesVer11;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
	public partial class MediaClientCcr
	{
		#region Ccr functions

		#region SetVideoEncoderConfiguration
		/// <summary>
		/// CCR Part of SetVideoEncoderConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the SetVideoEncoderConfigurationResponse PortSet</param>
		/// <returns>Task iterator that performs the SetVideoEncoderConfiguration call</returns>
		private IEnumerator<ITask> SetVideoEncoderConfigurationCcrInternal(SetVideoEncoderConfigurationRequest request, PortSet<SetVideoEncoderConfigurationResponse, System.Exception> resultPort)
		{
			// Credentials are refreshed on the service address before the call begins, so every
			// attempt, including a retried one, goes out with the current credentials rather than
			// those in place when the client was built.
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			// The proxy is made before the call begins, so it already exists when the asynchronous
			// callback posts to resultPort. If these two steps were swapped, a reply that arrives
			// quickly could be posted before anything is set up to receive it.
			var responseFromProxy = Helpers.CreateOperationResultProxy<SetVideoEncoderConfigurationResponse>(resultPort);
			// The call returns at once. The callback runs later on a thread chosen by WCF, not on
			// the dispatcher queue, so its only way to report back is by posting to resultPort.
			MediaClient.BeginSetVideoEncoderConfiguration(request, (IAsyncResult asyncResult) =>
			{
				// Nothing may be thrown out of this callback. An exception here would surface on a
				// WCF thread where the caller cannot see it, and resultPort would never get a
				// message.
				try
				{
					// The matching End call must be made with this same asyncResult. It throws on
					// transport or protocol errors, and those go to the catch block below.
					var setVideoEncoderConfigurationResponse = MediaClient.EndSetVideoEncoderConfiguration(asyncResult);

					// A call can finish without throwing and still carry a SOAP fault. The fault
					// check runs after End so that such a reply becomes a fault instead of an
					// apparent success.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						// LastSoapFault is read right after the parse that set it. The operation
						// name and endpoint are attached so the fault can be traced to this call
						// and device.
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.SetVideoEncoderConfiguration", this.OnvifServiceEndpointUri));
					}
					else
					{
						// This is the success path, reached only when End did not throw and no
						// SOAP fault was found.
						resultPort.Post(setVideoEncoderConfigurationResponse);
					}
				}
				catch (Exception exception)
				{
					// Any exception, whether from End, the fault check or building the fault, is
					// wrapped with the operation name and endpoint and posted as a result rather
					// than rethrown. The caller always receives exactly one message on this path.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.SetVideoEncoderConfiguration", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (SetVideoEncoderConfigurationResponse response)
				{
					// The helper decides whether the reply was already dealt with. Only when it
					// reports false is the response passed through to the caller unchanged.
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					// A false result means no handling took place, so the raw response must still
					// be posted, or the caller would wait forever.
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					// Faults are forwarded as they are. Arbiter.Choice runs only one of its two
					// branches, so a single reply produces a single post.
					resultPort.Post(fault);
				});
		}
		#endregion

		#region SetAudioSourceConfiguration
		/// <summary>
		/// Opens the dispatcher queue and invokes the SetAudioSourceConfigurationCcrInternal method for SetAudioSourceConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for SetAudioSourceConfigurationResponse and Exception</returns>
		public PortSet<SetAudioSourceConfigurationResponse, System.Exception> SetAudioSourceConfigurationCcr(SetAudioSourceConfigurationRequest request)
		{
			// A new port is made for every call, so replies from separate calls cannot mix.
			var resultPort = new PortSet<SetAudioSourceConfigurationResponse, System.Exception>();
			// The work is queued on DispatcherQueue, and the port is returned before any network
			// activity takes place. Retries are left to InvokeWithRetry, which is given the
			// internal iterator so it can run it again with the same request and port.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, SetAudioSourceConfigurationCcrInternal, DispatcherQueue)));
			// Callers must receive from this port to get either the response or an Exception.
			// Nothing is thrown from this method for a failed call.
			return resultPort;
		}

		/// <summary>
		/// CCR Part of SetAudioSourceConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the SetAudioSourceConfigurationResponse PortSet</param>
		/// <returns>Task iterator that performs the SetAudioSourceConfiguration call</returns>
		private IEnumerator<ITask> SetAudioSourceConfigurationCcrInternal(SetAudioSourceConfigurationRequest request, PortSet<SetAudioSourceConfigurationResponse, System.Exception> resultPort)
		{
			// This refresh runs on every retry as well, because InvokeWithRetry re-enters this
			// iterator.
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<SetAudioSourceConfigurationResponse>(resultPort);
			// The callback runs on a WCF thread, so every outcome has to leave through resultPort.
			MediaClient.BeginSetAudioSourceConfiguration(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var setAudioSourceConfigurationResponse = MediaClient.EndSetAudioSourceConfiguration(asyncResult);

					// This catches a SOAP fault carried in a reply that did not throw.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.SetAudioSourceConfiguration", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(setAudioSourceConfigurationResponse);
					}
				}
				catch (Exception exception)
				{
					// The exception is posted instead of thrown, so the caller always gets exactly
					// one message.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.SetAudioSourceConfiguration", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (SetAudioSourceConfigurationResponse response)
				{
					// The raw response is reposted only when the helper reports that the message
					// was not handled.
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region SetAudioEncoderConfiguration
		/// <summary>
		/// Opens the dispatcher queue and invokes the SetAudioEncoderConfigurationCcrInternal method for SetAudioEncoderConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for SetAudioEncoderConfigurationResponse and Exception</returns>
		public PortSet<SetAudioEncoderConfigurationResponse, System.Exception> SetAudioEncoderConfigurationCcr(SetAudioEncoderConfigurationRequest request)
		{
			// Each call gets its own port, and the port is returned before the request is sent.
			var resultPort = new PortSet<SetAudioEncoderConfigurationResponse, System.Exception>();
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, SetAudioEncoderConfigurationCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of SetAudioEncoderConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the SetAudioEncoderConfigurationResponse PortSet</param>
		/// <returns>Task iterator that performs the SetAudioEncoderConfiguration call</returns>
		private IEnumerator<ITask> SetAudioEncoderConfigurationCcrInternal(SetAudioEncoderConfigurationRequest request, PortSet<SetAudioEncoderConfigurationResponse, System.Exception> resultPort)
		{
			// Credentials are applied again on each attempt, including retries.
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<SetAudioEncoderConfigurationResponse>(resultPort);
			MediaClient.BeginSetAudioEncoderConfiguration(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var setAudioEncoderConfigurationResponse = MediaClient.EndSetAudioEncoderConfiguration(asyncResult);

					// The reply is also checked for a SOAP fault after a successful End call.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.SetAudioEncoderConfiguration", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(setAudioEncoderConfigurationResponse);
					}
				}
				catch (Exception exception)
				{
					// Errors are wrapped with the operation name and endpoint rather than rethrown
					// on the WCF thread.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.SetAudioEncoderConfiguration", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (SetAudioEncoderConfigurationResponse response)
				{
					// The response is passed on only when the helper has not already handled it.
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region SetVideoAnalyticsConfiguration
		/// <summary>
		/// Opens the dispatcher queue and invokes the SetVideoAnalyticsConfigurationCcrInternal method for SetVideoAnalyticsConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for SetVideoAnalyticsConfigurationResponse and Exception</returns>
		public PortSet<SetVideoAnalyticsConfigurationResponse, System.Exception> SetVideoAnalyticsConfigurationCcr(SetVideoAnalyticsConfigurationRequest request)
		{
			// The port is returned at once, and retrying is handled by InvokeWithRetry.
			var resultPort = new PortSet<SetVideoAnalyticsConfigurationResponse, System.Exception>();
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, SetVideoAnalyticsConfigurationCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of SetVideoAnalyticsConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the SetVideoAnalyticsConfigurationResponse PortSet</param>
		/// <returns>Task iterator that performs the SetVideoAnalyticsConfiguration call</returns>
		private IEnumerator<ITask> SetVideoAnalyticsConfigurationCcrInternal(SetVideoAnalyticsConfigurationRequest request, PortSet<SetVideoAnalyticsConfigurationResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<SetVideoAnalyticsConfigurationResponse>(resultPort);
			// The asynchronous begin call reports back only through resultPort.
			MediaClient.BeginSetVideoAnalyticsConfiguration(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var setVideoAnalyticsConfigurationResponse = MediaClient.EndSetVideoAnalyticsConfiguration(asyncResult);

					// A fault carried in a reply that did not throw is still reported as a fault.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.SetVideoAnalyticsConfiguration", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(setVideoAnalyticsConfigurationResponse);
					}
				}
				catch (Exception exception)
				{
					// Exceptions become posted results, so no throw escapes the callback thread.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.SetVideoAnalyticsConfiguration", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (SetVideoAnalyticsConfigurationResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region SetMetadataConfiguration
		/// <summary>
		/// Opens the dispatcher queue and invokes the SetMetadataConfigurationCcrInternal method for SetMetadataConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for SetMetadataConfigurationResponse and Exception</returns>
		public PortSet<SetMetadataConfigurationResponse, System.Exception> SetMetadataConfigurationCcr(SetMetadataConfigurationRequest request)
		{
			// The port is returned at once, and retries reuse the same request and port.
			var resultPort = new PortSet<SetMetadataConfigurationResponse, System.Exception>();
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, SetMetadataConfigurationCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of SetMetadataConfigurationCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the SetMetadataConfigurationResponse PortSet</param>
		/// <returns>Task iterator that performs the SetMetadataConfiguration call</returns>
		private IEnumerator<ITask> SetMetadataConfigurationCcrInternal(SetMetadataConfigurationRequest request, PortSet<SetMetadataConfigurationResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<SetMetadataConfigurationResponse>(resultPort);
			MediaClient.BeginSetMetadataConfiguration(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var setMetadataConfigurationResponse = MediaClient.EndSetMetadataConfiguration(asyncResult);

					// The SOAP fault check comes after End, and a fault replaces the response.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.SetMetadataConfiguration", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(setMetadataConfigurationResponse);
					}
				}
				catch (Exception exception)
				{
					// Exceptions are posted with the operation name and endpoint for tracing.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.SetMetadataConfiguration", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (SetMetadataConfigurationResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region GetVideoSourceConfigurationOptions
		/// <summary>
		/// Opens the dispatcher queue and invokes the GetVideoSourceConfigurationOptionsCcrInternal method for GetVideoSourceConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for GetVideoSourceConfigurationOptionsResponse and Exception</returns>
		public PortSet<GetVideoSourceConfigurationOptionsResponse, System.Exception> GetVideoSourceConfigurationOptionsCcr(GetVideoSourceConfigurationOptionsRequest request)
		{
			// This read operation is issued asynchronously with retry, and the result or Exception
			// arrives on the returned port.
			var resultPort = new PortSet<GetVideoSourceConfigurationOptionsResponse, System.Exception>();
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, GetVideoSourceConfigurationOptionsCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of GetVideoSourceConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the GetVideoSourceConfigurationOptionsResponse PortSet</param>
		/// <returns>Task iterator that performs the GetVideoSourceConfigurationOptions call</returns>
		private IEnumerator<ITask> GetVideoSourceConfigurationOptionsCcrInternal(GetVideoSourceConfigurationOptionsRequest request, PortSet<GetVideoSourceConfigurationOptionsResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<GetVideoSourceConfigurationOptionsResponse>(resultPort);
			MediaClient.BeginGetVideoSourceConfigurationOptions(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var getVideoSourceConfigurationOptionsResponse = MediaClient.EndGetVideoSourceConfigurationOptions(asyncResult);

					// A reply that carries a SOAP fault is reported as a fault, not as a set of
					// options.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.GetVideoSourceConfigurationOptions", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(getVideoSourceConfigurationOptionsResponse);
					}
				}
				catch (Exception exception)
				{
					// Exceptions are posted rather than thrown from the WCF callback.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.GetVideoSourceConfigurationOptions", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (GetVideoSourceConfigurationOptionsResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region GetVideoEncoderConfigurationOptions
		/// <summary>
		/// Opens the dispatcher queue and invokes the GetVideoEncoderConfigurationOptionsCcrInternal method for GetVideoEncoderConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for GetVideoEncoderConfigurationOptionsResponse and Exception</returns>
		public PortSet<GetVideoEncoderConfigurationOptionsResponse, System.Exception> GetVideoEncoderConfigurationOptionsCcr(GetVideoEncoderConfigurationOptionsRequest request)
		{
			// The port is returned before the request is sent, so results arrive later.
			var resultPort = new PortSet<GetVideoEncoderConfigurationOptionsResponse, System.Exception>();
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, GetVideoEncoderConfigurationOptionsCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of GetVideoEncoderConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the GetVideoEncoderConfigurationOptionsResponse PortSet</param>
		/// <returns>Task iterator that performs the GetVideoEncoderConfigurationOptions call</returns>
		private IEnumerator<ITask> GetVideoEncoderConfigurationOptionsCcrInternal(GetVideoEncoderConfigurationOptionsRequest request, PortSet<GetVideoEncoderConfigurationOptionsResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<GetVideoEncoderConfigurationOptionsResponse>(resultPort);
			MediaClient.BeginGetVideoEncoderConfigurationOptions(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var getVideoEncoderConfigurationOptionsResponse = MediaClient.EndGetVideoEncoderConfigurationOptions(asyncResult);

					// The fault check follows End, as in the other operations.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.GetVideoEncoderConfigurationOptions", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(getVideoEncoderConfigurationOptionsResponse);
					}
				}
				catch (Exception exception)
				{
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.GetVideoEncoderConfigurationOptions", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (GetVideoEncoderConfigurationOptionsResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region GetAudioSourceConfigurationOptions
		/// <summary>
		/// Opens the dispatcher queue and invokes the GetAudioSourceConfigurationOptionsCcrInternal method for GetAudioSourceConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for GetAudioSourceConfigurationOptionsResponse and Exception</returns>
		public PortSet<GetAudioSourceConfigurationOptionsResponse, System.Exception> GetAudioSourceConfigurationOptionsCcr(GetAudioSourceConfigurationOptionsRequest request)
		{
			var resultPort = new PortSet<GetAudioSourceConfigurationOptionsResponse, System.Exception>();
			// Retries go through InvokeWithRetry with the internal iterator.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, GetAudioSourceConfigurationOptionsCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of GetAudioSourceConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the GetAudioSourceConfigurationOptionsResponse PortSet</param>
		/// <returns>Task iterator that performs the GetAudioSourceConfigurationOptions call</returns>
		private IEnumerator<ITask> GetAudioSourceConfigurationOptionsCcrInternal(GetAudioSourceConfigurationOptionsRequest request, PortSet<GetAudioSourceConfigurationOptionsResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<GetAudioSourceConfigurationOptionsResponse>(resultPort);
			MediaClient.BeginGetAudioSourceConfigurationOptions(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var getAudioSourceConfigurationOptionsResponse = MediaClient.EndGetAudioSourceConfigurationOptions(asyncResult);

					// A SOAP fault takes the place of the response when one is found.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.GetAudioSourceConfigurationOptions", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(getAudioSourceConfigurationOptionsResponse);
					}
				}
				catch (Exception exception)
				{
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.GetAudioSourceConfigurationOptions", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (GetAudioSourceConfigurationOptionsResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region GetAudioEncoderConfigurationOptions
		/// <summary>
		/// Opens the dispatcher queue and invokes the GetAudioEncoderConfigurationOptionsCcrInternal method for GetAudioEncoderConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for GetAudioEncoderConfigurationOptionsResponse and Exception</returns>
		public PortSet<GetAudioEncoderConfigurationOptionsResponse, System.Exception> GetAudioEncoderConfigurationOptionsCcr(GetAudioEncoderConfigurationOptionsRequest request)
		{
			var resultPort = new PortSet<GetAudioEncoderConfigurationOptionsResponse, System.Exception>();
			// Each call creates a separate port, so results from concurrent calls do not mix.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, GetAudioEncoderConfigurationOptionsCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of GetAudioEncoderConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the GetAudioEncoderConfigurationOptionsResponse PortSet</param>
		/// <returns>Task iterator that performs the GetAudioEncoderConfigurationOptions call</returns>
		private IEnumerator<ITask> GetAudioEncoderConfigurationOptionsCcrInternal(GetAudioEncoderConfigurationOptionsRequest request, PortSet<GetAudioEncoderConfigurationOptionsResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<GetAudioEncoderConfigurationOptionsResponse>(resultPort);
			MediaClient.BeginGetAudioEncoderConfigurationOptions(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var getAudioEncoderConfigurationOptionsResponse = MediaClient.EndGetAudioEncoderConfigurationOptions(asyncResult);

					// Fault detection happens only after End has completed without throwing.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.GetAudioEncoderConfigurationOptions", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(getAudioEncoderConfigurationOptionsResponse);
					}
				}
				catch (Exception exception)
				{
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.GetAudioEncoderConfigurationOptions", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (GetAudioEncoderConfigurationOptionsResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region GetMetadataConfigurationOptions
		/// <summary>
		/// Opens the dispatcher queue and invokes the GetMetadataConfigurationOptionsCcrInternal method for GetMetadataConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for GetMetadataConfigurationOptionsResponse and Exception</returns>
		public PortSet<GetMetadataConfigurationOptionsResponse, System.Exception> GetMetadataConfigurationOptionsCcr(GetMetadataConfigurationOptionsRequest request)
		{
			var resultPort = new PortSet<GetMetadataConfigurationOptionsResponse, System.Exception>();
			// The port is returned immediately, and the options arrive asynchronously.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, GetMetadataConfigurationOptionsCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of GetMetadataConfigurationOptionsCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the GetMetadataConfigurationOptionsResponse PortSet</param>
		/// <returns>Task iterator that performs the GetMetadataConfigurationOptions call</returns>
		private IEnumerator<ITask> GetMetadataConfigurationOptionsCcrInternal(GetMetadataConfigurationOptionsRequest request, PortSet<GetMetadataConfigurationOptionsResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<GetMetadataConfigurationOptionsResponse>(resultPort);
			MediaClient.BeginGetMetadataConfigurationOptions(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var getMetadataConfigurationOptionsResponse = MediaClient.EndGetMetadataConfigurationOptions(asyncResult);

					// A reply carrying a SOAP fault is reported as a fault.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.GetMetadataConfigurationOptions", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(getMetadataConfigurationOptionsResponse);
					}
				}
				catch (Exception exception)
				{
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.GetMetadataConfigurationOptions", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (GetMetadataConfigurationOptionsResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region GetGuaranteedNumberOfVideoEncoderInstances
		/// <summary>
		/// Opens the dispatcher queue and invokes the GetGuaranteedNumberOfVideoEncoderInstancesCcrInternal method for GetGuaranteedNumberOfVideoEncoderInstancesCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for GetGuaranteedNumberOfVideoEncoderInstancesResponse and Exception</returns>
		public PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, System.Exception> GetGuaranteedNumberOfVideoEncoderInstancesCcr(GetGuaranteedNumberOfVideoEncoderInstancesRequest request)
		{
			var resultPort = new PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, System.Exception>();
			// This query is queued on the dispatcher with retry, like the other operations.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, GetGuaranteedNumberOfVideoEncoderInstancesCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of GetGuaranteedNumberOfVideoEncoderInstancesCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the GetGuaranteedNumberOfVideoEncoderInstancesResponse PortSet</param>
		/// <returns>Task iterator that performs the GetGuaranteedNumberOfVideoEncoderInstances call</returns>
		private IEnumerator<ITask> GetGuaranteedNumberOfVideoEncoderInstancesCcrInternal(GetGuaranteedNumberOfVideoEncoderInstancesRequest request, PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<GetGuaranteedNumberOfVideoEncoderInstancesResponse>(resultPort);
			MediaClient.BeginGetGuaranteedNumberOfVideoEncoderInstances(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var getGuaranteedNumberOfVideoEncoderInstancesResponse = MediaClient.EndGetGuaranteedNumberOfVideoEncoderInstances(asyncResult);

					// A fault in the reply takes the place of the returned instance count.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.GetGuaranteedNumberOfVideoEncoderInstances", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(getGuaranteedNumberOfVideoEncoderInstancesResponse);
					}
				}
				catch (Exception exception)
				{
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.GetGuaranteedNumberOfVideoEncoderInstances", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (GetGuaranteedNumberOfVideoEncoderInstancesResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region GetStreamUri
		/// <summary>
		/// Opens the dispatcher queue and invokes the GetStreamUriCcrInternal method for GetStreamUriCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for GetStreamUriResponse and Exception</returns>
		public PortSet<GetStreamUriResponse, System.Exception> GetStreamUriCcr(GetStreamUriRequest request)
		{
			var resultPort = new PortSet<GetStreamUriResponse, System.Exception>();
			// The stream address arrives on the returned port or is replaced by an Exception.
			// Callers must not assume a value is ready when this method returns.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, GetStreamUriCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of GetStreamUriCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the GetStreamUriResponse PortSet</param>
		/// <returns>Task iterator that performs the GetStreamUri call</returns>
		private IEnumerator<ITask> GetStreamUriCcrInternal(GetStreamUriRequest request, PortSet<GetStreamUriResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<GetStreamUriResponse>(resultPort);
			MediaClient.BeginGetStreamUri(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var getStreamUriResponse = MediaClient.EndGetStreamUri(asyncResult);

					// A reply carrying a SOAP fault yields a fault instead of a stream address.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.GetStreamUri", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(getStreamUriResponse);
					}
				}
				catch (Exception exception)
				{
					// Exceptions are wrapped with the operation name and endpoint and posted.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.GetStreamUri", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (GetStreamUriResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region StartMulticastStreaming
		/// <summary>
		/// Opens the dispatcher queue and invokes the StartMulticastStreamingCcrInternal method for StartMulticastStreamingCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for StartMulticastStreamingResponse and Exception</returns>
		public PortSet<StartMulticastStreamingResponse, System.Exception> StartMulticastStreamingCcr(StartMulticastStreamingRequest request)
		{
			var resultPort = new PortSet<StartMulticastStreamingResponse, System.Exception>();
			// Because InvokeWithRetry may run the internal iterator more than once, the start
			// request can be sent more than once to the same device.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, StartMulticastStreamingCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of StartMulticastStreamingCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the StartMulticastStreamingResponse PortSet</param>
		/// <returns>Task iterator that performs the StartMulticastStreaming call</returns>
		private IEnumerator<ITask> StartMulticastStreamingCcrInternal(StartMulticastStreamingRequest request, PortSet<StartMulticastStreamingResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<StartMulticastStreamingResponse>(resultPort);
			MediaClient.BeginStartMulticastStreaming(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var startMulticastStreamingResponse = MediaClient.EndStartMulticastStreaming(asyncResult);

					// A SOAP fault in the reply is posted as a fault, not as a successful start.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.StartMulticastStreaming", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(startMulticastStreamingResponse);
					}
				}
				catch (Exception exception)
				{
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.StartMulticastStreaming", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (StartMulticastStreamingResponse response)
				{
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#region StopMulticastStreaming
		/// <summary>
		/// Opens the dispatcher queue and invokes the StopMulticastStreamingCcrInternal method for StopMulticastStreamingCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <returns>PortSet for StopMulticastStreamingResponse and Exception</returns>
		public PortSet<StopMulticastStreamingResponse, System.Exception> StopMulticastStreamingCcr(StopMulticastStreamingRequest request)
		{
			var resultPort = new PortSet<StopMulticastStreamingResponse, System.Exception>();
			// As with start, retries may send the stop request more than once.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => Helpers.InvokeWithRetry(request, resultPort, StopMulticastStreamingCcrInternal, DispatcherQueue)));
			return resultPort;
		}

		/// <summary>
		/// CCR Part of StopMulticastStreamingCcr
		/// </summary>
		/// <param name="request">Request parameter for the method being invoked</param>
		/// <param name="resultPort">OperationResult part of the StopMulticastStreamingResponse PortSet</param>
		/// <returns>Task iterator that performs the StopMulticastStreaming call</returns>
		private IEnumerator<ITask> StopMulticastStreamingCcrInternal(StopMulticastStreamingRequest request, PortSet<StopMulticastStreamingResponse, System.Exception> resultPort)
		{
			Helpers.UpdateCredentialsToUriIfRequired(this.InternalServiceUri, this);
			var responseFromProxy = Helpers.CreateOperationResultProxy<StopMulticastStreamingResponse>(resultPort);
			MediaClient.BeginStopMulticastStreaming(request, (IAsyncResult asyncResult) =>
			{
				try
				{
					var stopMulticastStreamingResponse = MediaClient.EndStopMulticastStreaming(asyncResult);

					// A SOAP fault in the reply is posted as a fault, not as a successful stop.
					if (ExceptionManagement.ParseSoapEndMessageForSoapFault(asyncResult))
					{
						resultPort.Post(SoapCcrOperationResult.CreateSoapFault(ExceptionManagement.LastSoapFault, "MediaClientCcr.StopMulticastStreaming", this.OnvifServiceEndpointUri));
					}
					else
					{
						resultPort.Post(stopMulticastStreamingResponse);
					}
				}
				catch (Exception exception)
				{
					// Exceptions are posted with the operation name and endpoint rather than
					// thrown.
					resultPort.Post(new SoapCcrOperationResult(exception, "MediaClientCcr.StopMulticastStreaming", this.OnvifServiceEndpointUri));
				}
			});

			// wait for a reply from one of the above responders
			yield return Arbiter.Choice(responseFromProxy,
				delegate (StopMulticastStreamingResponse response)
				{
					// The stop response is passed on only when the helper did not handle it.
					var messageWasHandled = Helpers.HandleOperationResultMessage(resultPort, response);
					if (messageWasHandled == false)
					{
						resultPort.Post(response);
					}
				},
				delegate (Exception fault)
				{
					resultPort.Post(fault);
				});
		}
		#endregion

		#endregion
	}
}
