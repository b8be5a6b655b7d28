/*
 * Discovers cameras on a remote server on a background thread and reports each one as a discovery
 * event. A StartDiscovery command starts the worker with the command's parameters. DiscoverUnits
 * turns them into connection settings and runs DiscoverUnitsAsync to completion on the dispatcher
 * queue. DiscoverUnitsAsync fetches the camera list, sends one UnitDiscovered event per camera,
 * and then sends a DiscoveryCompleted event once the request has returned. StopDiscovery and
 * Dispose request cancellation, which is checked before the request, between cameras and after the
 * run, and Dispose blocks until a busy worker has finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace PelvoRia.Discovery
{
    public class PelvoRiaDiscovery : AbstractUnitDriverDiscovery
    {
        /// <summary>
        /// The constructor creates this worker and the start and stop commands share it;
        /// RunWorkerAsync throws InvalidOperationException if the worker is still busy, so a second
        /// StartDiscovery during a run fails.
        /// </summary>
        readonly BackgroundWorker m_discoveryWorker;
        /// <summary>
        /// Set once and never cleared; DiscoverUnits checks it so that a run starting after
        /// disposal returns at once.
        /// </summary>
        private bool m_disposed = false;

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing && m_discoveryWorker != null)
                {
                    Trace.WriteLine("PelvoRiaDiscovery: Disposing");
                    if (m_discoveryWorker.IsBusy)
                    {
                        // The count starts at 0 with a maximum of 1, so WaitOne blocks until the
                        // completed handler releases it after DoWork returns; the handler is
                        // attached before CancelAsync so the completion cannot be missed.
                        using (Semaphore isCompleted = new Semaphore(0, 1))
                        {
                            RunWorkerCompletedEventHandler hndlr = (e, args) => { isCompleted.Release(); };
                            m_discoveryWorker.RunWorkerCompleted += hndlr;
                            m_discoveryWorker.CancelAsync();
                            isCompleted.WaitOne();
                            m_discoveryWorker.RunWorkerCompleted -= hndlr;
                        }
                    }
                    // Detaches the handler that the constructor attached before the worker is
                    // released.
                    m_discoveryWorker.DoWork -= new DoWorkEventHandler(DiscoverUnits);
                    m_discoveryWorker.Dispose();
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Passes false, so finalization only marks the object disposed and never touches the
        /// worker, which may already have been finalized.
        /// </summary>
        ~PelvoRiaDiscovery()
        {
            Dispose(false);
        }

        public PelvoRiaDiscovery()
        {
            m_discoveryWorker = new BackgroundWorker();
            // CancelAsync throws InvalidOperationException unless this is set, and both
            // StopDiscovery and Dispose call it.
            m_discoveryWorker.WorkerSupportsCancellation = true;
            m_discoveryWorker.DoWork += new DoWorkEventHandler(DiscoverUnits);
        }

        public override string DiscoveryName
        {
            get { return "Pelvivo Discovery"; }
        }

        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
        }

        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            caps = new OnDiscoveryGetCaps();
            // Advertises support for status info and reverse connection events to the caller.
            caps.Params.Add(new ParamValuePair(ParameterType.DiscoverySupportStatusInfo, true));
            caps.Params.Add(new ParamValuePair(ParameterType.DiscoverySupportReverseConnectionEvent, true));
        }

        /// <summary>
        /// Does all its work on the first MoveNext and yields no tasks; StartDiscovery hands
        /// command.Params to the worker, which receives them as the DoWork argument.
        /// </summary>
        public override IEnumerator<ITask> SendDiscoveryCommand(System.Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg)
        {
            if (command != null)
            {
                switch (command.DiscoveryCommandType)
                {
                    case DiscoveryCommandType.StartDiscovery:
                        {
                            Trace.WriteLine("PelvoRiaDiscovery: StartDiscovery");
                            m_discoveryWorker.RunWorkerAsync(command.Params);
                            break;
                        }
                    case DiscoveryCommandType.StopDiscovery:
                        {
                            Trace.WriteLine("PelvoRiaDiscovery: StopDiscovery");
                            m_discoveryWorker.CancelAsync();
                            break;
                        }

                    default:
                        {
                            // Any other command type reports NotImplemented and exits before the
                            // OK assignment below.
                            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                            yield break;
                        }
                }
                // This runs after the switch for Start and Stop. A null command leaves the status
                // code untouched.
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }

            yield break;
        }

        public override IEnumerator<ITask> SetDiscoveryConfig(System.Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            // Every config is accepted and nothing is stored.
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }

        /// <summary>
        /// Runs on the worker thread as the DoWork handler.
        /// </summary>
        void DiscoverUnits(object sender, DoWorkEventArgs e)
        {
            if (m_disposed)
            {
                return;
            }

            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                if (worker == null)
                {
                    return;
                }
                bool xUseSSL;
                // The as cast gives null when the argument is not a ParamValuePairContainer.
                var connectParams = GetConnectParams(e.Argument as ParamValuePairContainer);
                // The scheme is stripped from the service URI and whether it selected SSL goes
                // into UseSSL; the ports are then fixed at 80 and 443 whatever the input said.
                connectParams.ServiceUri = PelvivoParamConverter.TrimSchemeFromServiceUri(connectParams.ServiceUri, out xUseSSL);
                connectParams.UseSSL = xUseSSL;
                connectParams.ControlPort = 80;
                connectParams.SecureControlPort = 443;

                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }

                Trace.WriteLine("Getting Cameras from Pelvivo Server...");
                var internalResponseMsg = new PelvivoHttpResponseMsg();
                var responseMsg = new ResponseMsg(new Guid(), 0);
                var requestMsg = new PelvivoHttpRequestMsg(connectParams, PelvivoMsgAction.CameraList);

                // Blocks this worker thread until the iterator ends on the dispatcher queue, so
                // the check below sees the cancellation state at the end of the run.
                Arbiter.ExecuteToCompletion(m_dispatcherQueue,
                    new SafeIterativeTask(() => DiscoverUnitsAsync(worker, e, requestMsg, responseMsg, internalResponseMsg)));

                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }
            }
            catch (OperationCanceledException)
            {
                Trace.WriteLine("PelvoRiaDiscovery: Discovery canceled");
                // Marks the run as cancelled for RunWorkerCompleted; other exceptions are only
                // traced, so those runs complete as not cancelled.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                Trace.Write(string.Format("PelvoRiaDiscovery Discovery error:\r\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// Results come back through internalResponseMsg, which the page retriever fills in.
        /// </summary>
        IEnumerator<ITask> DiscoverUnitsAsync(BackgroundWorker worker, DoWorkEventArgs e, PelvivoHttpRequestMsg requestMsg, ResponseMsg responseMsg, PelvivoHttpResponseMsg internalResponseMsg)
        {
            var retriever = new PelvivoHttpPageRetriever();
            if (worker.CancellationPending)
            {
                Trace.WriteLine("PelvoRiaDiscovery: Discovery canceled");
                e.Cancel = true;
                // Leaving here, before the try, means no DiscoveryCompleted event is sent.
                yield break;
            }

            // Suspends this iterator until page retrieval has finished and filled
            // internalResponseMsg.
            yield return new SafeIterativeTask(() => retriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            try
            {
                // With no camera list the run ends quietly, but the finally block still reports
                // completion.
                if (internalResponseMsg.PelvivoCameraList == null)
                {
                    yield break;
                }

                foreach (var unit in internalResponseMsg.PelvivoCameraList.Cameras)
                {
                    if (worker.CancellationPending)
                    {
                        throw new OperationCanceledException();
                    }

                    var uri = PelvivoParamConverter.GetCameraIP(unit.Url);
                    var discoveryEvent = new OnDiscoveryEvent();
                    discoveryEvent.DiscoveryEventType = DiscoveryEventType.UnitDiscovered;
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.UnitTypeName, "Pelvivo"));
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.UnitManufName, "Pelvivo"));
                    // Format "B" wraps the hyphenated GUID in braces.
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitGuid, unit.Guid.ToString("B")));
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitName, unit.Name));
                    // Ports are passed as double; port 80 becomes 80.0.
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.OnConnect_UnitPort, (double)requestMsg.ConnectParams.ControlPort));
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.UnitAddress, uri.ToString()));
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.UnitManufSpecific, true));
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.ExtensionUnitType, ExtensionUnitClass.Media.ToString()));
                    // When UseSSL is true the status is Required, otherwise NotSupported, so it
                    // follows the scheme that was stripped from the service URI.
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.ExtensionUnitSslStatus, requestMsg.ConnectParams.UseSSL ? ExtensionSslStatus.Required.ToString() : ExtensionSslStatus.NotSupported.ToString()));
                    discoveryEvent.Params.Add(new ParamValuePair(ParameterType.UnitSecurePort, (double)requestMsg.ConnectParams.SecureControlPort));

                    m_comAdapter.SendBackDiscoveryEvent(unit.Guid, discoveryEvent);
                    Trace.WriteLine(
                        string.Format(
                            "PelvoRiaDiscovery Unit discovered: {0}\r\n  Unit guid: {1} \r\n IP: {2} \r\n Port: {3} ",
                            unit.Name, unit.Guid, unit.Url, unit.Port));
                }
            }
            catch (OperationCanceledException)
            {
                Trace.WriteLine("Discovery canceled");
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                Trace.Write(string.Format("PelvoRiaDiscovery Discovery error:\r\n{0}", ex.Message));
            }
            finally
            {
                // Sent with an empty GUID after every run that reached the request, including
                // cancelled and failed ones.
                m_comAdapter.SendBackDiscoveryEvent(System.Guid.Empty, new OnDiscoveryEvent(DiscoveryEventType.DiscoveryCompleted));
            }
        }
    }
}
