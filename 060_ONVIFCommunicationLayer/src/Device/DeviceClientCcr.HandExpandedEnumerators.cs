/*
 * Connects a series of Device operations on DeviceChannel, each started with a Begin-style
 * asynchronous call, to CCR ports, using two small classes per operation. A thunk class holds the
 * channel, the request and a PortSet whose two sides are the reply type and Exception. Its
 * BeginCall starts the call with a given callback. Its PostResult posts the unwrapped reply, and
 * its PostFailure posts the exception and then sets failed. A matching enumerator class holds the
 * same request and port, the owning DeviceClientCcr, a state number fixed by its constructor and
 * the current ITask, which both Current views return. The enumerators cannot be reset, and their
 * Dispose does nothing.
 */
namespace ONVIFCommunicationLayer.Device
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Microsoft.Ccr.Core;
    using OnvifServicesLatest.Device;
    
    
    /// <summary>
    /// CCR proxy for the Device client.
    /// </summary>
    public partial class DeviceClientCcr : IDisposable
    {
        
        private sealed partial class TaskEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            /// <summary>
            /// The non-generic view returns _current directly.
            /// </summary>
            object IEnumerator.Current
            {
                // DebuggerHidden only stops the debugger from stepping into this getter; it does
                // not change what the getter returns at run time.
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call enumerator for GetEndpointReference; the public request, resultPort and owner
        /// fields are filled in from outside, while _state, _current and _thunks can be set only by
        /// code inside this class.
        /// </summary>
        private sealed class GetEndpointReferenceEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            /// <summary>
            /// Step position of the enumerator; its first value is whatever the constructor
            /// receives, so the creator chooses the entry state.
            /// </summary>
            private int _state;

            /// <summary>
            /// Task most recently produced; both Current getters return this one reference, so it
            /// is null until a step assigns it.
            /// </summary>
            private ITask _current;

            /// <summary>
            /// Request object for this call, kept so it can be handed on to the channel's Begin
            /// method.
            /// </summary>
            public GetEndpointReferenceRequest request;

            /// <summary>
            /// Receives the outcome as one of two message types: a GetEndpointReferenceResponse,
            /// which may be null, or an Exception.
            /// </summary>
            public PortSet<GetEndpointReferenceResponse, Exception> resultPort;

            /// <summary>
            /// Back-reference to the client instance that this call belongs to.
            /// </summary>
            public DeviceClientCcr owner;

            /// <summary>
            /// Private per-call thunk holding the channel, request and port for the Begin call.
            /// </summary>
            private GetEndpointReferenceImplThunkDelegates _thunks;

            /// <summary>
            /// The constructor only records the starting state; it starts no call and touches no
            /// port.
            /// </summary>
            [DebuggerHidden]
            public GetEndpointReferenceEnumerator(int state)
            {
                this._state = state;
            }
            
            /// <summary>
            /// Nothing is released here, so disposing the enumerator early leaves any started call
            /// and its result port as they are.
            /// </summary>
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Reset always throws, so an enumerator cannot be replayed and each call needs a
                // new instance.
                throw new NotSupportedException();
            }

            /// <summary>
            /// The generic and non-generic Current views return the same _current field, so callers
            /// of either interface see the same task.
            /// </summary>
            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Holds the state a single GetEndpointReference call needs, so the Begin call and the two
        /// posting methods can share it without other parameters.
        /// </summary>
        private sealed class GetEndpointReferenceImplThunkDelegates
        {

            /// <summary>
            /// Channel the call runs on; it must be assigned before BeginCall, because BeginCall
            /// dereferences it with no null check.
            /// </summary>
            public DeviceChannel serviceChannel;

            public GetEndpointReferenceRequest request;

            /// <summary>
            /// Port that PostResult and PostFailure post to; a receiver on it tells the outcome
            /// apart by message type.
            /// </summary>
            public PortSet<GetEndpointReferenceResponse, Exception> resultPort;

            /// <summary>
            /// Starts as false and becomes true only in PostFailure, after the exception has
            /// already been posted to the port.
            /// </summary>
            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // The async state argument is null, so the IAsyncResult the callback gets has no
                // AsyncState, and the callback has to find its context some other way.
                this.serviceChannel.BeginGetEndpointReference(this.request, callback, null);
            }
            
            internal void PostResult(GetEndpointReferenceResponse1 result)
            {
                // Unwraps the channel's GetEndpointReferenceResponse1 wrapper. A null wrapper
                // posts a null GetEndpointReferenceResponse instead of throwing. The conditional
                // is typed as the response class, so even null goes to the success side and never
                // to the Exception side.
                this.resultPort.Post((null != result) ? result.GetEndpointReferenceResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                // The exception is posted before failed is set, so a receiver that handles the
                // message at once can still read failed as false.
                this.resultPort.Post(failureException);
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for SetRemoteUser, with the same field layout as the other
        /// enumerators: a private state and task, plus public request, port and owner.
        /// </summary>
        private sealed class SetRemoteUserEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            /// <summary>
            /// Entry state chosen by the creator through the constructor.
            /// </summary>
            private int _state;

            private ITask _current;

            public SetRemoteUserRequest request;

            /// <summary>
            /// The success side is SetRemoteUserResponse, and it may carry null; the other side is
            /// Exception.
            /// </summary>
            public PortSet<SetRemoteUserResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            /// <summary>
            /// Private thunk for the SetRemoteUser Begin call.
            /// </summary>
            private SetRemoteUserImplThunkDelegates _thunks;

            [DebuggerHidden]
            public SetRemoteUserEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // A NotSupportedException here means a SetRemoteUser sequence can run only once.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Carries the channel, request and port for one SetRemoteUser call between BeginCall and
        /// whichever posting method runs.
        /// </summary>
        private sealed class SetRemoteUserImplThunkDelegates
        {

            /// <summary>
            /// Must be non-null before BeginCall is called.
            /// </summary>
            public DeviceChannel serviceChannel;

            public SetRemoteUserRequest request;

            public PortSet<SetRemoteUserResponse, Exception> resultPort;

            /// <summary>
            /// Default false; PostFailure sets it after posting.
            /// </summary>
            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Starts SetRemoteUser with the caller's callback and null as async state.
                this.serviceChannel.BeginSetRemoteUser(this.request, callback, null);
            }
            
            internal void PostResult(SetRemoteUserResponse1 result)
            {
                // Posts the payload of the SetRemoteUserResponse1 wrapper, or a typed null if the
                // wrapper is null. The response type chooses the success-side Post overload.
                this.resultPort.Post((null != result) ? result.SetRemoteUserResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                // Posting comes first, and the flag is set after it.
                this.resultPort.Post(failureException);
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for GetRemoteUser; the creator fills in its public request, port and
        /// owner.
        /// </summary>
        private sealed class GetRemoteUserEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public GetRemoteUserRequest request;

            /// <summary>
            /// Carries a GetRemoteUserResponse, which is null when no wrapper came back, or an
            /// Exception.
            /// </summary>
            public PortSet<GetRemoteUserResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            /// <summary>
            /// Private thunk for the GetRemoteUser call.
            /// </summary>
            private GetRemoteUserImplThunkDelegates _thunks;

            [DebuggerHidden]
            public GetRemoteUserEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Reset is not supported, so a GetRemoteUser sequence cannot be restarted.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for GetRemoteUser, laid out the same way as the other thunk classes in
        /// this type.
        /// </summary>
        private sealed class GetRemoteUserImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public GetRemoteUserRequest request;

            public PortSet<GetRemoteUserResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins the remote-user read on the channel; AsyncState is null.
                this.serviceChannel.BeginGetRemoteUser(this.request, callback, null);
            }
            
            internal void PostResult(GetRemoteUserResponse1 result)
            {
                // The payload comes from GetRemoteUserResponse1's inner property, and a null
                // wrapper becomes a null reply on the success side.
                this.resultPort.Post((null != result) ? result.GetRemoteUserResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // Marks the call as failed only after the exception is on the port.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for GetUsers; its port holds an array rather than a response object.
        /// </summary>
        private sealed class GetUsersEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public GetUsersRequest request;

            /// <summary>
            /// Unlike the other result ports here, the success side is a bare User array, so a null
            /// on it carries no response object at all.
            /// </summary>
            public PortSet<OnvifServicesLatest.User[], Exception> resultPort;

            public DeviceClientCcr owner;

            /// <summary>
            /// Private thunk for the GetUsers call.
            /// </summary>
            private GetUsersImplThunkDelegates _thunks;

            [DebuggerHidden]
            public GetUsersEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Single-use: Reset throws NotSupportedException.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for GetUsers, whose reply is posted as a User array.
        /// </summary>
        private sealed class GetUsersImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public GetUsersRequest request;

            /// <summary>
            /// Success messages are User arrays, so a receiver must handle both a null array and an
            /// empty one.
            /// </summary>
            public PortSet<OnvifServicesLatest.User[], Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins GetUsers with a null async state.
                this.serviceChannel.BeginGetUsers(this.request, callback, null);
            }
            
            internal void PostResult(GetUsersResponse result)
            {
                // The names are swapped here: the channel's wrapper is GetUsersResponse, and the
                // array is in its GetUsersResponse1 property. A null wrapper posts a null User[],
                // which looks the same as a reply whose array is null.
                this.resultPort.Post((null != result) ? result.GetUsersResponse1 : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // The flag is set after the exception has been delivered to the port.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for CreateUsers, with a private state, task and thunk.
        /// </summary>
        private sealed class CreateUsersEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public CreateUsersRequest request;

            /// <summary>
            /// Success side is CreateUsersResponse, which may be null; failure side is Exception.
            /// </summary>
            public PortSet<CreateUsersResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private CreateUsersImplThunkDelegates _thunks;

            [DebuggerHidden]
            public CreateUsersEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Cannot be rewound; a new enumerator is needed for each CreateUsers call.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for CreateUsers.
        /// </summary>
        private sealed class CreateUsersImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public CreateUsersRequest request;

            public PortSet<CreateUsersResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Starts CreateUsers with the supplied callback and no async state.
                this.serviceChannel.BeginCreateUsers(this.request, callback, null);
            }
            
            internal void PostResult(CreateUsersResponse1 result)
            {
                // Unwraps CreateUsersResponse1; a null wrapper yields a null CreateUsersResponse
                // on the success side.
                this.resultPort.Post((null != result) ? result.CreateUsersResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // Posts the exception first, then sets failed.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for DeleteUsers; the constructor sets only its state.
        /// </summary>
        private sealed class DeleteUsersEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public DeleteUsersRequest request;

            /// <summary>
            /// Carries a DeleteUsersResponse, which may be null, or an Exception.
            /// </summary>
            public PortSet<DeleteUsersResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private DeleteUsersImplThunkDelegates _thunks;

            [DebuggerHidden]
            public DeleteUsersEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Reset throws, so each DeleteUsers sequence runs once.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for DeleteUsers.
        /// </summary>
        private sealed class DeleteUsersImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public DeleteUsersRequest request;

            public PortSet<DeleteUsersResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins DeleteUsers; the null async state leaves the callback to find this object
                // some other way.
                this.serviceChannel.BeginDeleteUsers(this.request, callback, null);
            }
            
            internal void PostResult(DeleteUsersResponse1 result)
            {
                // Posts the inner DeleteUsersResponse of the wrapper, or null when the wrapper
                // itself is null.
                this.resultPort.Post((null != result) ? result.DeleteUsersResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // failed becomes true only once the exception has been posted.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for SetUser.
        /// </summary>
        private sealed class SetUserEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public SetUserRequest request;

            /// <summary>
            /// Success side is SetUserResponse, which may be null; failure side is Exception.
            /// </summary>
            public PortSet<SetUserResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private SetUserImplThunkDelegates _thunks;

            [DebuggerHidden]
            public SetUserEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Single-use: Reset is not supported.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for SetUser.
        /// </summary>
        private sealed class SetUserImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public SetUserRequest request;

            public PortSet<SetUserResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Starts SetUser with a null async state.
                this.serviceChannel.BeginSetUser(this.request, callback, null);
            }
            
            internal void PostResult(SetUserResponse1 result)
            {
                // Unwraps SetUserResponse1, and a null wrapper posts a typed null.
                this.resultPort.Post((null != result) ? result.SetUserResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // The flag is set after the post, not before it.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for GetWsdlUrl.
        /// </summary>
        private sealed class GetWsdlUrlEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public GetWsdlUrlRequest request;

            /// <summary>
            /// Carries a GetWsdlUrlResponse, possibly null, or an Exception.
            /// </summary>
            public PortSet<GetWsdlUrlResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private GetWsdlUrlImplThunkDelegates _thunks;

            [DebuggerHidden]
            public GetWsdlUrlEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // A GetWsdlUrl sequence cannot be restarted.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for GetWsdlUrl.
        /// </summary>
        private sealed class GetWsdlUrlImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public GetWsdlUrlRequest request;

            public PortSet<GetWsdlUrlResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins GetWsdlUrl on the channel with no async state.
                this.serviceChannel.BeginGetWsdlUrl(this.request, callback, null);
            }
            
            internal void PostResult(GetWsdlUrlResponse1 result)
            {
                // Posts the inner GetWsdlUrlResponse, or null if the wrapper is null.
                this.resultPort.Post((null != result) ? result.GetWsdlUrlResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // Sets failed once the exception is on the port.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for GetCapabilities.
        /// </summary>
        private sealed class GetCapabilitiesEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public GetCapabilitiesRequest request;

            /// <summary>
            /// Success side is GetCapabilitiesResponse, which may be null; failure side is
            /// Exception.
            /// </summary>
            public PortSet<GetCapabilitiesResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private GetCapabilitiesImplThunkDelegates _thunks;

            [DebuggerHidden]
            public GetCapabilitiesEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Reset is not supported, so each GetCapabilities call gets a new instance.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for GetCapabilities.
        /// </summary>
        private sealed class GetCapabilitiesImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public GetCapabilitiesRequest request;

            public PortSet<GetCapabilitiesResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // The capabilities request goes out unchanged, with a null async state.
                this.serviceChannel.BeginGetCapabilities(this.request, callback, null);
            }
            
            internal void PostResult(GetCapabilitiesResponse1 result)
            {
                // Unwraps GetCapabilitiesResponse1; a null wrapper gives a null
                // GetCapabilitiesResponse.
                this.resultPort.Post((null != result) ? result.GetCapabilitiesResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // Posting happens before failed is set.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for GetHostname.
        /// </summary>
        private sealed class GetHostnameEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public GetHostnameRequest request;

            /// <summary>
            /// Carries a GetHostnameResponse, possibly null, or an Exception.
            /// </summary>
            public PortSet<GetHostnameResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private GetHostnameImplThunkDelegates _thunks;

            [DebuggerHidden]
            public GetHostnameEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // A GetHostname sequence runs once; Reset throws.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for GetHostname.
        /// </summary>
        private sealed class GetHostnameImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public GetHostnameRequest request;

            public PortSet<GetHostnameResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins GetHostname with a null async state.
                this.serviceChannel.BeginGetHostname(this.request, callback, null);
            }
            
            internal void PostResult(GetHostnameResponse1 result)
            {
                // Posts the payload of GetHostnameResponse1, or a typed null.
                this.resultPort.Post((null != result) ? result.GetHostnameResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // The flag is set only after the exception has been posted.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for SetHostname.
        /// </summary>
        private sealed class SetHostnameEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public SetHostnameRequest request;

            /// <summary>
            /// Success side is SetHostnameResponse, which may be null; failure side is Exception.
            /// </summary>
            public PortSet<SetHostnameResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private SetHostnameImplThunkDelegates _thunks;

            [DebuggerHidden]
            public SetHostnameEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Not restartable: Reset throws NotSupportedException.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for SetHostname.
        /// </summary>
        private sealed class SetHostnameImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public SetHostnameRequest request;

            public PortSet<SetHostnameResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Starts SetHostname with no async state.
                this.serviceChannel.BeginSetHostname(this.request, callback, null);
            }
            
            internal void PostResult(SetHostnameResponse1 result)
            {
                // Unwraps SetHostnameResponse1, and a null wrapper posts null on the success side.
                this.resultPort.Post((null != result) ? result.SetHostnameResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // failed is set after the post.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for SetHostnameFromDHCP, laid out like the other enumerators.
        /// </summary>
        private sealed class SetHostnameFromDHCPEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public SetHostnameFromDHCPRequest request;

            /// <summary>
            /// Carries a SetHostnameFromDHCPResponse, possibly null, or an Exception.
            /// </summary>
            public PortSet<SetHostnameFromDHCPResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private SetHostnameFromDHCPImplThunkDelegates _thunks;

            [DebuggerHidden]
            public SetHostnameFromDHCPEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Each SetHostnameFromDHCP sequence runs once; Reset throws.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for SetHostnameFromDHCP.
        /// </summary>
        private sealed class SetHostnameFromDHCPImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public SetHostnameFromDHCPRequest request;

            public PortSet<SetHostnameFromDHCPResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins SetHostnameFromDHCP with a null async state.
                this.serviceChannel.BeginSetHostnameFromDHCP(this.request, callback, null);
            }
            
            internal void PostResult(SetHostnameFromDHCPResponse1 result)
            {
                // Posts the inner SetHostnameFromDHCPResponse, or null when the wrapper is null.
                this.resultPort.Post((null != result) ? result.SetHostnameFromDHCPResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // Sets failed once the exception has been posted.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for GetDNS.
        /// </summary>
        private sealed class GetDNSEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public GetDNSRequest request;

            /// <summary>
            /// Success side is GetDNSResponse, which may be null; failure side is Exception.
            /// </summary>
            public PortSet<GetDNSResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private GetDNSImplThunkDelegates _thunks;

            [DebuggerHidden]
            public GetDNSEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Reset is not supported for a GetDNS sequence.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for GetDNS.
        /// </summary>
        private sealed class GetDNSImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public GetDNSRequest request;

            public PortSet<GetDNSResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Starts GetDNS with no async state.
                this.serviceChannel.BeginGetDNS(this.request, callback, null);
            }
            
            internal void PostResult(GetDNSResponse1 result)
            {
                // Unwraps GetDNSResponse1, and a null wrapper gives a typed null.
                this.resultPort.Post((null != result) ? result.GetDNSResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // The exception goes to the port before failed is set.
                this.failed = true;
            }
        }

        /// <summary>
        /// Per-call enumerator for SetDNS.
        /// </summary>
        private sealed class SetDNSEnumerator : IEnumerator<ITask>, IDisposable, IEnumerator
        {
            
            private int _state;

            private ITask _current;

            public SetDNSRequest request;

            /// <summary>
            /// Carries a SetDNSResponse, possibly null, or an Exception.
            /// </summary>
            public PortSet<SetDNSResponse, Exception> resultPort;

            public DeviceClientCcr owner;

            private SetDNSImplThunkDelegates _thunks;

            [DebuggerHidden]
            public SetDNSEnumerator(int state)
            {
                this._state = state;
            }
            
            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
            
            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // A SetDNS sequence cannot be rewound.
                throw new NotSupportedException();
            }

            ITask IEnumerator<ITask>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
            
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this._current;
                }
            }
        }
        
        /// <summary>
        /// Per-call state for SetDNS.
        /// </summary>
        private sealed class SetDNSImplThunkDelegates
        {

            public DeviceChannel serviceChannel;

            public SetDNSRequest request;

            public PortSet<SetDNSResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins SetDNS with a null async state.
                this.serviceChannel.BeginSetDNS(this.request, callback, null);
            }
            
            internal void PostResult(SetDNSResponse1 result)
            {
                // Posts the inner SetDNSResponse, or null if the wrapper is null.
                this.resultPort.Post((null != result) ? result.SetDNSResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // failed becomes true after the exception is posted.
                this.failed = true;
            }
        }
        
        /// <summary>
        /// Per-call state for GetNTP. BeginCall starts the call, PostResult unwraps the reply onto the
        /// port, and PostFailure posts the exception and marks the call as failed.
        /// </summary>
        private sealed class GetNTPImplThunkDelegates
        {

            /// <summary>
            /// Must be set before BeginCall, which dereferences it directly.
            /// </summary>
            public DeviceChannel serviceChannel;

            public GetNTPRequest request;

            /// <summary>
            /// Success side is GetNTPResponse, which may be null; failure side is Exception.
            /// </summary>
            public PortSet<GetNTPResponse, Exception> resultPort;

            public bool failed;
            
            internal void BeginCall(AsyncCallback callback)
            {
                // Begins GetNTP with a null async state, the same as every other thunk here.
                this.serviceChannel.BeginGetNTP(this.request, callback, null);
            }
            
            internal void PostResult(GetNTPResponse1 result)
            {
                // Unwraps GetNTPResponse1. The response-typed conditional keeps even a null on the
                // success side of the port.
                this.resultPort.Post((null != result) ? result.GetNTPResponse : null);
            }
            
            internal void PostFailure(Exception failureException)
            {
                this.resultPort.Post(failureException);
                // The flag is set after the post, so it shows that a failure has already been
                // delivered.
                this.failed = true;
            }
        }
    }
}
