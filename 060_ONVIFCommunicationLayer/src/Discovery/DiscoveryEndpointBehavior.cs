using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace ONVIFCommunicationLayer.Discovery
{
	/// <summary>
	/// Implements an IEndpointBehavior that is used to add a <see cref="DiscoveryMessageInspector"/> to an
	/// <see cref="System.ServiceModel.Dispatcher.ClientRuntime"/>.
	/// </summary>
	public class DiscoveryEndpointBehavior : IEndpointBehavior
	{
		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			// With no ClientRuntime, neither the inspector nor the invoker is attached.
			if (clientRuntime != null)
			{
				var inspector = new DiscoveryMessageInspector();
				clientRuntime.MessageInspectors.Add(inspector);

				//adding custom invoker so that we avoid
				//WebFaultClientMessageInspector exceptions each time 
				//we receive an unknown Action(e.g. Not found error)
				//http://social.msdn.microsoft.com/Forums/en/wcf/thread/b1a4d8af-a808-4567-8243-6efd7dcd8b3e
				var invoker = new UnhandledActionOperationInvoker();
				clientRuntime.CallbackDispatchRuntime.UnhandledDispatchOperation.Invoker = invoker;
			}
		}

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
		}

		public void Validate(ServiceEndpoint endpoint)
		{
		}

		//all inbound messages (from server to client) are going to have default NONE action 
		//because DiscoveryProbeMatches doesn't have any action. This UnhandledActionOperationInvoker
		//invoker doesn't do any processing

		internal class UnhandledActionOperationInvoker : IOperationInvoker
		{
			/// <summary>
			/// Only Invoke is used, because the asynchronous members throw NotSupportedException.
			/// </summary>
			public bool IsSynchronous { get { return true; } }

			public object[] AllocateInputs()
			{
				// The unhandled operation receives the whole message as its single input.
				return new object[1];
			}

			/// <summary>
			/// Each unmatched incoming message is answered with an empty message that has no
			/// version, no action and no outputs.
			/// </summary>
			public object Invoke(object instance, object[] inputs, out object[] outputs)
			{
				outputs = new object[0];
				return Message.CreateMessage(MessageVersion.None, string.Empty);
			}

			public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
			{
				throw new NotSupportedException();
			}

			public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
			{
				throw new NotSupportedException();
			}
		}
	}
}
