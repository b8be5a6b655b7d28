using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Ccr.Core;
using UnitDriverCommon;

using UnitDriversInterfaces;

namespace UnitDriverBase
{
	/// <summary>
	/// Adapts a discovery driver to text-encoded calls. XML requests become typed calls on
	/// m_discovery and run on this adapter's own dispatcher queue. Results and errors come back
	/// through events, keyed by a unit GUID in "B" format, which is braces around the hyphenated
	/// form.
	/// </summary>
	public abstract class UnitDriverDiscoveryComAdapter :
		// implements the nested callbacks interface
		IUnitDriverDiscoveryCallbacks,
		// implements the base interface
		IUnitDriverDiscovery,
		IDisposable
	{
		protected IUnitDriverDiscoveryImpl m_discovery;

		protected Dispatcher m_dispatcher;
		protected DispatcherQueue m_dispatcherQueue;

		#region IDisposable

		private bool m_disposed;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The driver is disposed before the dispatcher and its queue. m_disposed is set on either
		/// path, so a second Dispose call does nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(disposing)
				{
					if(m_discovery != null)
					{
						m_discovery.Dispose();
					}

					if(m_dispatcher != null)
					{
						m_dispatcher.Dispose();
					}

					if(m_dispatcherQueue != null)
					{
						m_dispatcherQueue.Dispose();
					}
				}
				m_disposed = true;
			}
		}
		#endregion

		protected UnitDriverDiscoveryComAdapter(IUnitDriverDiscoveryImpl discovery)
		{
			// Wrap this class around the driver itself
			// all requests will go through this layer
			m_discovery = discovery;

			// Create the component dispatcher
			m_dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, m_discovery.DiscoveryName + " Threads");
			m_dispatcherQueue = new DispatcherQueue(m_discovery.DiscoveryName + " DispatcherQueue", m_dispatcher);

			// This is really only to debug
			CcrHelpers.AddRootCausality(m_discovery.DiscoveryName + " Root Causality", m_dispatcherQueue);
		}

		private delegate void Complete(ResponseMsg responseMsg);

		/// <summary>
		/// complete is always called. When exceptionPort holds an exception, the response is first
		/// turned into an error whose text carries the context, the exception and its stack trace.
		/// </summary>
		private void ValidateAndComplete(string contextDescription, Port<Exception> exceptionPort, ResponseMsg responseMsg, Complete complete)
		{
			Exception exception = null;
			if(exceptionPort != null)
			{
				if(exceptionPort.Test(out exception))
				{
					// Make sure we don't have excepetions that were not cought
					if(exception != null)
					{
						StackTrace st = new StackTrace(exception, true);
						string errMsg = string.Format("{0}\n\nException:\n{1}\n\nStackTrace:\n{2}",
							contextDescription, exception.ToString(), st.ToString());

						// These can get thrown back to the client when there was a execption somewhere
						responseMsg.SetErrorInfo(StatusCode.UnknownError, errMsg);
					}
				}
			}

			// The causality is removed before completing, so the completion callback runs outside
			// this context.
			Dispatcher.RemoveCausality(contextDescription);

			//Send the exception back here if we get one in the post
			complete(responseMsg);
		}

		#region IUnitDriverDiscovery Members

		public void SetDiscoverySpecificConfig(string xmlParams)
		{
			try
			{
				// Any failure here, including bad XML, is swallowed, and the caller gets no
				// indication.
				SetConfigParams setConfigParams = (XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as SetConfigParams);

				//no callback needed here, so call directly
				//we are only setting perameters
				m_discovery.SetDiscoverySpecificConfig(setConfigParams);
			}
			catch(Exception)
			{
			}
		}

		public void GetDiscoveryCaps(out string xmlParams)
		{
			OnDiscoveryGetCaps getUnitCaps;

			// no callback needed here, so call directly
			// this is just to get caps, so do not wait for a response
			m_discovery.GetDiscoveryCaps(out getUnitCaps);
			// This call is not wrapped, so exceptions from the driver or from serialization reach
			// the caller.
			xmlParams = XmlInterfaceHelpers.SerializeObject(getUnitCaps);
		}

		private IEnumerator<ITask> SetDiscoveryConfigInContext(string entityGuid, string xmlParams)
		{
			// A malformed entityGuid throws here, before the causality exists, so
			// ValidateAndComplete is never reached and no completion event fires.
			Guid guid = new Guid(entityGuid);
			ResponseMsg responseMsg = new ResponseMsg(guid, new OnSetConfigParams());
			SetConfigParams setConfigParams = (XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as SetConfigParams);

			// Calling discovery command port directly here
			string contextDescription = m_discovery.DiscoveryName + " SetDiscoveryConfig entity : " + guid;

			Port<Exception> exceptionPort;
			// exceptionPort is tested by ValidateAndComplete once the yielded driver task has
			// finished.
			CcrHelpers.AddInnerCausality(contextDescription, out exceptionPort);
			{
				// call the adapted listener
				yield return new SafeIterativeTask(()=>
					{
						return m_discovery.SetDiscoveryConfig(guid, setConfigParams, responseMsg);
					});
			}
			ValidateAndComplete(contextDescription, exceptionPort, responseMsg, this.CompleteSetDiscoveryConfig);
		}

		public void SetDiscoveryConfig(string entityGuid, string xmlParams)
		{
			// Nothing is returned to the caller. The outcome, including any exception caught in
			// context, is reported through OnSetDiscoveryConfig.
			Arbiter.ExecuteToCompletion(m_dispatcherQueue,
				new SafeIterativeTask(
				()=>
				{
					return SetDiscoveryConfigInContext(entityGuid, xmlParams);
				}));
		}

		private IEnumerator<ITask> SendDiscoveryCommandInContext(string entityGuid, string xmlParams)
		{
			Guid guid = new Guid(entityGuid);
			DiscoveryCommand sendCommandParams = (XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as DiscoveryCommand);
			ResponseMsg responseMsg = new ResponseMsg(guid, new OnDiscoveryCommand());

			// Calling discovery command port directly here
			string contextDescription = m_discovery.DiscoveryName + " SendDiscoveryCommand entity : " + guid;

			Port<Exception> exceptionPort;
			CcrHelpers.AddInnerCausality(contextDescription, out exceptionPort);
			{
				// call the adapted listener
				yield return new SafeIterativeTask(()=>
					{
						return m_discovery.SendDiscoveryCommand(guid, sendCommandParams, responseMsg);
					});
			}
			ValidateAndComplete(contextDescription, exceptionPort, responseMsg, this.CompleteSendDiscoveryCommand);
		}

		public void SendDiscoveryCommand(string entityGuid, string xmlParams)
		{
			// The outcome is reported through OnSendDiscoveryCommand, not returned.
			Arbiter.ExecuteToCompletion(m_dispatcherQueue,
				new SafeIterativeTask(
				()=>
				{
					return SendDiscoveryCommandInContext(entityGuid, xmlParams);
				})
				);
		}

		public event OnSetDiscoveryConfigDelegate OnSetDiscoveryConfig;
		public event OnDiscoveryEventDelegate OnDiscoveryEvent;
		public event OnSendDiscoveryCommandDelegate OnSendDiscoveryCommand;

		#endregion

		#region IUnitDriverDiscoveryCallbacks Members

		public void CompleteSetDiscoveryConfig(ResponseMsg response)
		{
			if(OnSetDiscoveryConfig != null)
			{
				OnSetDiscoveryConfig(response.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject( response.ResponseParams));
			}
		}

		public void CompleteSendDiscoveryCommand(ResponseMsg response)
		{
			if(OnSendDiscoveryCommand != null)
			{
				OnSendDiscoveryCommand(response.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(response.ResponseParams));
			}
		}

		public virtual void SendBackDiscoveryEvent(Guid unitGuid, OnDiscoveryEvent eventParams)
		{
			// Exceptions from serialization or from subscribers are swallowed, so a failing
			// listener never reaches the driver that raised the event.
			try
			{
				if(OnDiscoveryEvent != null)
				{
					OnDiscoveryEvent(unitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(eventParams));
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion
	}
}
