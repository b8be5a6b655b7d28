/*
 * Wraps a WCF channel factory for the script control contract so that each script operation
 * (begin, end, cancel, delete, query, execute, halt) runs asynchronously on a CCR dispatcher queue
 * and reports through a port set that carries either the typed response or an exception. Each
 * public method creates a fresh result port, schedules an iterator task on the shared queue
 * through CcrHelpers.InvokeWithRetry, and returns the port at once, before the remote call has
 * finished. The matching private iterator opens a new channel from the shared factory and runs the
 * Begin/End pair through CcrHelpers.InvokeAsync. It then disposes the channel on success or aborts
 * it on failure. The factory is built once in the constructor and closed by Dispose, so operations
 * belong between those two points.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using ZenlaTec;
using PelcoServicesSarix.PelcoServiceReferencesSarix;
using UnitDriverBase;

namespace ZenlaTec.PelcoServiceReferencesSarix
{
    /// <summary>
    /// The only shared state is the dispatcher queue and the channel factory. Each call gets its
    /// own result port and its own channel, so concurrent calls do not share a channel.
    /// </summary>
    public class ScriptControlPortTypeClientCcr : IDisposable
    {
        #region Private Members

        /// <summary>
        /// Set on the first Dispose call so that a second call does not close the factory again.
        /// </summary>
        private bool m_disposed;
        
        /// <summary>
        /// Queue on which the outer tasks are activated; it is also handed to InvokeWithRetry on
        /// every call.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Built once and used by every operation to create a per-call channel; Dispose closes it.
        /// </summary>
        private ChannelFactory<ScriptControlPortTypeChannel> ScriptControlPortTypeChannelFactory { get; set; }

        #endregion

        #region Constructors
    
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptControlPortTypeClientCcr" /> class.
        /// </summary>
        /// <param name="dispatcherQueue">Dispatcher queue to post responses to.</param>
        /// <param name="serviceAddress">Web Service URL.</param>
        /// <param name="serviceBinding">WCF service binding to use.</param>
        /// <param name="connectParams">Connection parameters used to build the channel factory.</param>
        public ScriptControlPortTypeClientCcr(DispatcherQueue dispatcherQueue, Uri serviceAddress, System.ServiceModel.Channels.Binding serviceBinding, PelcoConnectParams connectParams)
        {
            // The queue is stored as given; every operation later activates its task on it.
            DispatcherQueue = dispatcherQueue;
            // Binding, address and connection parameters are all fixed here, so changing any of
            // them requires a new instance.
            ScriptControlPortTypeChannelFactory = PelcoClientBuilder.BuildChannelFactory<ScriptControlPortTypeChannel>(serviceBinding, serviceAddress, connectParams);
        }

        #endregion

        #region Dispose Methods

        /// <summary>
        /// Releases the port resources.
        /// </summary>
        public void Dispose()
        {
            // Passes true so that the managed channel factory is closed; the finalizer passes
            // false instead.
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is removed
            // from finalization.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// With disposing false (finalizer path) only the flag changes: the factory is a managed
        /// object and is not touched from a finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Guards against a second Dispose closing an already closed factory.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // The null check covers a constructor that failed before or while building the
                    // factory.
                    if (ScriptControlPortTypeChannelFactory != null)
                    {
                        ScriptControlPortTypeChannelFactory.Close();
                    }
                }
            }
            // Set on both paths, so after the finalizer or an explicit Dispose later calls are
            // no-ops.
            m_disposed = true;
        }
        
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ScriptControlPortTypeClientCcr" />.
        /// </summary>
        ~ScriptControlPortTypeClientCcr()
        {
            // Finalizer path: the factory is not closed here, so callers must call Dispose to
            // release it.
            Dispose(false);
        }

        #endregion

        #region BeginScript

        /// <summary>
        /// Begin a previously defined script. This will start the activity described in the script.
        /// </summary>
        /// <param name="request">BeginScriptRequest.</param>
        /// <returns>ResultPort containing BeginScriptResponse if successful, or an Exception.</returns>
        public PortSet<BeginScriptResponse, Exception> BeginScriptCcr(BeginScriptRequest request)
        {
            // A new port per call means each caller sees only its own response or exception.
            PortSet<BeginScriptResponse, Exception> resultPort = new PortSet<BeginScriptResponse, Exception>();
            
            // Activation only queues the task, so the method returns before any network traffic
            // has happened.
            Arbiter.Activate(
                DispatcherQueue, 
                new SafeIterativeTask(() =>
                {
                    // Passes the request, the caller's port and the iterator method rather than
                    // running the iterator directly. InvokeWithRetry receives the dispatcher queue
                    // as well.
                    return CcrHelpers.InvokeWithRetry(request, resultPort, BeginScriptCcrInternal, DispatcherQueue);
                }));
          
            // The caller must receive on both branches of the port set, because a failure arrives
            // as an Exception, not as a thrown one.
            return resultPort;
        }

        /// <summary>
        /// Iterator run by the CCR: one remote BeginScript call per run, posting the outcome to
        /// resultPort and then releasing the channel it opened.
        /// </summary>
        private IEnumerator<ITask> BeginScriptCcrInternal(BeginScriptRequest request, PortSet<BeginScriptResponse, Exception> resultPort)
        {
            // A fresh channel per run, so a faulted channel from one attempt is never reused by
            // the next.
            ScriptControlPortTypeChannel serviceChannel = ScriptControlPortTypeChannelFactory.CreateChannel();

            // Captured by the failure lambda and read after the yield, because the lambda runs on
            // another task and cannot end the iterator itself.
            bool failed = false;
            // The iterator pauses here until InvokeAsync's task completes. Success posts the
            // response straight to resultPort; failure runs the lambda below.
            yield return CcrHelpers.InvokeAsync<BeginScriptResponse>(
                callback => ((ScriptControlPortType)serviceChannel).BeginBeginScript(request, callback, null),
                serviceChannel.EndBeginScript,
                resultPort.Post,
                failureException => 
                {
                    // The exception is posted before the flag is set, so the caller may see the
                    // failure before the channel is aborted.
                    resultPort.Post(failureException);
                    failed = true;
                });
            // On failure the channel is aborted rather than disposed, because disposing a faulted
            // WCF channel attempts a graceful close, which can throw.
            if (failed)
            {
                ((ICommunicationObject)serviceChannel).Abort();
                // Ends the iterator so the Dispose call below never runs on the aborted channel.
                yield break;
            }

            ((IDisposable)serviceChannel).Dispose();
        }
        #endregion

        #region EndScript

        /// <summary>
        /// End the execution of a previously started script. End clears the contents of the script buffer, and sets the script operational state to CLOSED.
        /// </summary>
        /// <param name="request">EndScriptRequest.</param>
        /// <returns>ResultPort containing EndScriptResponse if successful, or an Exception.</returns>
        public PortSet<EndScriptResponse, Exception> EndScriptCcr(EndScriptRequest request)
        {
            // Same pattern as BeginScriptCcr: new port, queued task, immediate return.
            PortSet<EndScriptResponse, Exception> resultPort = new PortSet<EndScriptResponse, Exception>();
            
            Arbiter.Activate(
                DispatcherQueue, 
                new SafeIterativeTask(() =>
                {
                    // EndScriptCcrInternal is passed as the iterator for this operation.
                    return CcrHelpers.InvokeWithRetry(request, resultPort, EndScriptCcrInternal, DispatcherQueue);
                }));
          
            return resultPort;
        }

        /// <summary>
        /// Same channel lifecycle as the BeginScript iterator, but it calls
        /// BeginEndScript/EndEndScript and posts an EndScriptResponse.
        /// </summary>
        private IEnumerator<ITask> EndScriptCcrInternal(EndScriptRequest request, PortSet<EndScriptResponse, Exception> resultPort)
        {
            ScriptControlPortTypeChannel serviceChannel = ScriptControlPortTypeChannelFactory.CreateChannel();

            bool failed = false;
            yield return CcrHelpers.InvokeAsync<EndScriptResponse>(
                callback => ((ScriptControlPortType)serviceChannel).BeginEndScript(request, callback, null),
                serviceChannel.EndEndScript,
                resultPort.Post,
                failureException => 
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Aborts on failure for the same reason as in the BeginScript iterator.
            if (failed)
            {
                ((ICommunicationObject)serviceChannel).Abort();
                yield break;
            }

            ((IDisposable)serviceChannel).Dispose();
        }
        #endregion

        #region CancelScript

        /// <summary>
        /// Cancel the execution of a running script. Cancel is the default operation when a running script is terminated. Effectively, when the script host is stopped before a script is halted, cancel logic is executed.
        /// </summary>
        /// <param name="request">CancelScriptRequest.</param>
        /// <returns>ResultPort containing CancelScriptResponse if successful, or an Exception.</returns>
        public PortSet<CancelScriptResponse, Exception> CancelScriptCcr(CancelScriptRequest request)
        {
            // Same per-call port and queued task as the other operations.
            PortSet<CancelScriptResponse, Exception> resultPort = new PortSet<CancelScriptResponse, Exception>();
            
            Arbiter.Activate(
                DispatcherQueue, 
                new SafeIterativeTask(() =>
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, CancelScriptCcrInternal, DispatcherQueue);
                }));
          
            return resultPort;
        }

        /// <summary>
        /// Cancel iterator: one CancelScript round trip on a fresh channel, disposed on success and
        /// aborted on failure.
        /// </summary>
        private IEnumerator<ITask> CancelScriptCcrInternal(CancelScriptRequest request, PortSet<CancelScriptResponse, Exception> resultPort)
        {
            ScriptControlPortTypeChannel serviceChannel = ScriptControlPortTypeChannelFactory.CreateChannel();

            bool failed = false;
            yield return CcrHelpers.InvokeAsync<CancelScriptResponse>(
                callback => ((ScriptControlPortType)serviceChannel).BeginCancelScript(request, callback, null),
                serviceChannel.EndCancelScript,
                resultPort.Post,
                failureException => 
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // A failure has already been posted to the caller by this point; only the channel
            // cleanup remains.
            if (failed)
            {
                ((ICommunicationObject)serviceChannel).Abort();
                yield break;
            }

            ((IDisposable)serviceChannel).Dispose();
        }
        #endregion

        #region DeleteScript

        /// <summary>
        /// Delete the contents of the script buffer.
        /// </summary>
        /// <param name="request">DeleteScriptRequest.</param>
        /// <returns>ResultPort containing DeleteScriptResponse if successful, or an Exception.</returns>
        public PortSet<DeleteScriptResponse, Exception> DeleteScriptCcr(DeleteScriptRequest request)
        {
            // Delete follows the same pattern; the returned port completes only once the remote
            // call ends or fails.
            PortSet<DeleteScriptResponse, Exception> resultPort = new PortSet<DeleteScriptResponse, Exception>();
            
            Arbiter.Activate(
                DispatcherQueue, 
                new SafeIterativeTask(() =>
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, DeleteScriptCcrInternal, DispatcherQueue);
                }));
          
            return resultPort;
        }

        /// <summary>
        /// Delete iterator: the same create, invoke, then dispose-or-abort sequence as the other
        /// operations.
        /// </summary>
        private IEnumerator<ITask> DeleteScriptCcrInternal(DeleteScriptRequest request, PortSet<DeleteScriptResponse, Exception> resultPort)
        {
            ScriptControlPortTypeChannel serviceChannel = ScriptControlPortTypeChannelFactory.CreateChannel();

            bool failed = false;
            yield return CcrHelpers.InvokeAsync<DeleteScriptResponse>(
                callback => ((ScriptControlPortType)serviceChannel).BeginDeleteScript(request, callback, null),
                serviceChannel.EndDeleteScript,
                resultPort.Post,
                failureException => 
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            if (failed)
            {
                ((ICommunicationObject)serviceChannel).Abort();
                yield break;
            }

            ((IDisposable)serviceChannel).Dispose();
        }
        #endregion

        #region QueryScripts

        /// <summary>
        /// Return the ServiceState from previously defined script services.
        /// </summary>
        /// <param name="request">QueryScriptsRequest.</param>
        /// <returns>ResultPort containing QueryScriptsResponse if successful, or an Exception.</returns>
        public PortSet<QueryScriptsResponse, Exception> QueryScriptsCcr(QueryScriptsRequest request)
        {
            // Query follows the same pattern; a QueryScriptsResponse or an Exception is posted to
            // this port.
            PortSet<QueryScriptsResponse, Exception> resultPort = new PortSet<QueryScriptsResponse, Exception>();
            
            Arbiter.Activate(
                DispatcherQueue, 
                new SafeIterativeTask(() =>
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, QueryScriptsCcrInternal, DispatcherQueue);
                }));
          
            return resultPort;
        }

        /// <summary>
        /// Query iterator: one QueryScripts round trip per run on its own channel.
        /// </summary>
        private IEnumerator<ITask> QueryScriptsCcrInternal(QueryScriptsRequest request, PortSet<QueryScriptsResponse, Exception> resultPort)
        {
            ScriptControlPortTypeChannel serviceChannel = ScriptControlPortTypeChannelFactory.CreateChannel();

            bool failed = false;
            yield return CcrHelpers.InvokeAsync<QueryScriptsResponse>(
                callback => ((ScriptControlPortType)serviceChannel).BeginQueryScripts(request, callback, null),
                serviceChannel.EndQueryScripts,
                resultPort.Post,
                failureException => 
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // On failure the channel is aborted and the iterator stops; on success it falls
            // through to Dispose.
            if (failed)
            {
                ((ICommunicationObject)serviceChannel).Abort();
                yield break;
            }

            ((IDisposable)serviceChannel).Dispose();
        }
        #endregion

        #region ExecuteScript

        /// <summary>
        /// Execute (start) a defined script.
        /// </summary>
        /// <param name="request">ExecuteScriptRequest.</param>
        /// <returns>ResultPort containing ExecuteScriptResponse if successful, or an Exception.</returns>
        public PortSet<ExecuteScriptResponse, Exception> ExecuteScriptCcr(ExecuteScriptRequest request)
        {
            // Execute follows the same pattern as the other operations.
            PortSet<ExecuteScriptResponse, Exception> resultPort = new PortSet<ExecuteScriptResponse, Exception>();
            
            Arbiter.Activate(
                DispatcherQueue, 
                new SafeIterativeTask(() =>
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, ExecuteScriptCcrInternal, DispatcherQueue);
                }));
          
            return resultPort;
        }

        /// <summary>
        /// Execute iterator: fresh channel, asynchronous ExecuteScript call, then cleanup chosen by
        /// the failed flag.
        /// </summary>
        private IEnumerator<ITask> ExecuteScriptCcrInternal(ExecuteScriptRequest request, PortSet<ExecuteScriptResponse, Exception> resultPort)
        {
            ScriptControlPortTypeChannel serviceChannel = ScriptControlPortTypeChannelFactory.CreateChannel();

            bool failed = false;
            yield return CcrHelpers.InvokeAsync<ExecuteScriptResponse>(
                callback => ((ScriptControlPortType)serviceChannel).BeginExecuteScript(request, callback, null),
                serviceChannel.EndExecuteScript,
                resultPort.Post,
                failureException => 
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            if (failed)
            {
                ((ICommunicationObject)serviceChannel).Abort();
                yield break;
            }

            ((IDisposable)serviceChannel).Dispose();
        }
        #endregion

        #region HaltScript

        /// <summary>
        /// Halt the execution of a running script.
        /// </summary>
        /// <param name="request">HaltScriptRequest.</param>
        /// <returns>ResultPort containing HaltScriptResponse if successful, or an Exception.</returns>
        public PortSet<HaltScriptResponse, Exception> HaltScriptCcr(HaltScriptRequest request)
        {
            // Halt follows the same pattern; the port is returned before the halt request is sent.
            PortSet<HaltScriptResponse, Exception> resultPort = new PortSet<HaltScriptResponse, Exception>();
            
            Arbiter.Activate(
                DispatcherQueue, 
                new SafeIterativeTask(() =>
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, HaltScriptCcrInternal, DispatcherQueue);
                }));
          
            return resultPort;
        }

        /// <summary>
        /// Halt iterator: the same channel lifecycle as every other operation.
        /// </summary>
        private IEnumerator<ITask> HaltScriptCcrInternal(HaltScriptRequest request, PortSet<HaltScriptResponse, Exception> resultPort)
        {
            ScriptControlPortTypeChannel serviceChannel = ScriptControlPortTypeChannelFactory.CreateChannel();

            bool failed = false;
            yield return CcrHelpers.InvokeAsync<HaltScriptResponse>(
                callback => ((ScriptControlPortType)serviceChannel).BeginHaltScript(request, callback, null),
                serviceChannel.EndHaltScript,
                resultPort.Post,
                failureException => 
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Aborting here and disposing below are the only two paths, so every channel is
            // released once either way.
            if (failed)
            {
                ((ICommunicationObject)serviceChannel).Abort();
                // Stops before Dispose so that the aborted channel is not closed a second time.
                yield break;
            }

            ((IDisposable)serviceChannel).Dispose();
        }
        #endregion
    }
}
