/*
 * Finds boards through the SDK client on a background worker and reports each board that
 * initialises and has a product name as a discovered unit. A StartDiscovery command starts the
 * worker, and StopDiscovery asks it to cancel. The worker checks for cancellation before it
 * enumerates and again after each board. Once past its disposed check, the worker sends one
 * DiscoveryCompleted event with an empty GUID, whether it finishes, is cancelled or fails. Dispose
 * cancels a running worker and blocks until it ends before detaching and disposing it. The COM
 * adapter class builds the discovery and initialises it with itself and its dispatcher queue.
 */
using Microsoft.Ccr.Core;
using StretchSDKWrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace StretchUnitDriver
{
    public class StretchUnitDriverDiscovery : AbstractUnitDriverDiscovery
    {
        #region Fields

        /// <summary>
        /// Created in the constructor with cancellation enabled; DiscoverUnits is its only DoWork
        /// handler.
        /// </summary>
        private BackgroundWorker m_discoveryWorker;

        #endregion

        #region Private methods

        /// <summary>
        /// Makes Dispose run its cleanup once, and makes DiscoverUnits return at once after
        /// disposal.
        /// </summary>
        private bool m_disposed = false;

        public override void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the worker has already been released here.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When called from the finalizer, disposing is false, so only the flag is set and the
        /// managed worker is left alone.
        /// </summary>
        void Dispose(bool disposing)
        {
            if(!m_disposed)
            {
                if(disposing && m_discoveryWorker != null)
                {
                    // Clean up ressources
                    Trace.WriteLine("Cleaning up");
                    if(m_discoveryWorker.IsBusy)
                    {
                        // Initial count 0 and maximum 1, so WaitOne blocks until the completed
                        // handler releases the semaphore once.
                        using(Semaphore completedWaitngSemaphore = new Semaphore(0, 1))
                        {
                            RunWorkerCompletedEventHandler completedHandler = delegate (Object sender, RunWorkerCompletedEventArgs args) { completedWaitngSemaphore.Release(); };
                            // The handler is subscribed before the cancel request so that the
                            // worker's completion releases the waiting thread.
                            m_discoveryWorker.RunWorkerCompleted += completedHandler;
                            m_discoveryWorker.CancelAsync();
                            // Blocks the disposing thread until DiscoverUnits returns.
                            // Cancellation is only seen between boards, so this wait can last
                            // through a whole board.
                            completedWaitngSemaphore.WaitOne();
                            // The handler is removed before the using block disposes the semaphore
                            // it releases.
                            m_discoveryWorker.RunWorkerCompleted -= completedHandler;
                        }
                    }
                    m_discoveryWorker.DoWork -= DiscoverUnits;
                    m_discoveryWorker.Dispose();
                }
                m_disposed = true;
            }
        }

        ~StretchUnitDriverDiscovery()
        {
            Dispose(false);
        }

        public StretchUnitDriverDiscovery()
        {
            // Discovery
            m_discoveryWorker = new BackgroundWorker();
            m_discoveryWorker.WorkerSupportsCancellation = true;
            m_discoveryWorker.DoWork += new DoWorkEventHandler(DiscoverUnits);
        }

        #endregion


        #region IUnitDriverDiscoveryImpl Members

        public override string DiscoveryName
        {
            get { return "StretchDiscovery"; }
        }

        /// <summary>
        /// The configuration is ignored.
        /// </summary>
        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
        }

        /// <summary>
        /// Returns a default caps object with nothing filled in.
        /// </summary>
        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            caps = new OnDiscoveryGetCaps();
        }

        /// <summary>
        /// This CCR iterator yields no tasks: it sets the status right away and ends. A null
        /// command or an unlisted type leaves the status untouched.
        /// </summary>
        public override IEnumerator<ITask> SendDiscoveryCommand(System.Guid unitGuid, DiscoveryCommand command, 
            ResponseMsg responseMsg)
        {
            if (command != null)
            {
                switch (command.DiscoveryCommandType)
                {
                    case DiscoveryCommandType.StartDiscovery:
                        try
                        {
                            Trace.WriteLine("StartDiscovery");
                            // BackgroundWorker throws InvalidOperationException when it is already
                            // busy, so a second StartDiscovery during a run is ignored and still
                            // answers OK.
                            m_discoveryWorker.RunWorkerAsync(command.Params);
                        }
                        catch (System.InvalidOperationException)
                        {
                            /* Ignore this exception just get current status */
                        }
                        responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                        break;

                    case DiscoveryCommandType.StopDiscovery:
                        try
                        {
                            Trace.WriteLine("StopDiscovery");
                            // CancelAsync only sets CancellationPending, so OK here does not mean
                            // the scan has stopped.
                            m_discoveryWorker.CancelAsync();
                        }
                        catch
                        {
                            /* Ignore this exception just get current status */
                        }
                        responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                        break;

                    case DiscoveryCommandType.ParamThatCannotBeSetSynchronously:
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        break;

                    case DiscoveryCommandType.DriverCommand:
                        responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                        break;
                }
            }
            yield break;
        }

        /// <summary>
        /// Reports OK for any configuration without applying it.
        /// </summary>
        public override IEnumerator<ITask> SetDiscoveryConfig(System.Guid unitGuid, SetConfigParams setConfigParams, 
            ResponseMsg responseMsg)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Runs on the worker thread. The command parameters passed as the argument are not read.
        /// </summary>
        private void DiscoverUnits(object sender, DoWorkEventArgs e)
        {
            // This return comes before the try, so in this case no DiscoveryCompleted event is
            // sent.
            if (m_disposed)
            {
                return;
            }

            try
            {
                // Check for cancellation
                BackgroundWorker worker = sender as BackgroundWorker;

                // Cancellation is raised as an exception so that the catch below sets e.Cancel.
                if (worker.CancellationPending)
                {
                    throw new OperationCanceledException();
                }

                Trace.WriteLine("Getting Number of Device...");
                int numberOfDevices = 0;
                // The count arrives through a callback. If the callback does not set it, it stays
                // 0 and no board is visited.
                StretchSDKClient.GetNumberOfBoards(delegate(int nbOfBoards) { numberOfDevices = nbOfBoards;});

                for(int i = 0; i < numberOfDevices;++i)
                {
                    // Boards are addressed by index 0 to n-1. The client is disposed after each
                    // board, even when an exception leaves the loop.
                    using(StretchSDKClient stretchSDKClient = new StretchSDKClient(i))
                    {
                        bool fInitialize = false;
                        // fInitialize stays false unless the callback sets it, and boards that
                        // fail to initialise are skipped without a trace.
                        stretchSDKClient.InitializeBoard(false, delegate(bool init) { fInitialize = init; });

                        if (fInitialize)
                        {
                            string productName = stretchSDKClient.GetBoardProductName();
                            string productSerial = string.Empty;
                            // The serial also comes from a callback and stays empty if it is never
                            // set.
                            stretchSDKClient.GetBoardSerialNumber(delegate (string strProduct) { productSerial = strProduct; });

                            // Verify is this card support audio 
                            bool supportAudio = stretchSDKClient.IsAudioSupported();

                            if (productName != String.Empty)
                            {
                                // The unit GUID comes from the serial and a fixed constant, so the
                                // board's serial decides which unit it is reported as.
                                System.Guid unitGuid = StretchHelpers.GenerateGuidFromID(productSerial, 121u);

                                OnDiscoveryEvent evt = new OnDiscoveryEvent();
                                evt.DiscoveryEventType = DiscoveryEventType.UnitDiscovered;
                                evt.Params.Add(new ParamValuePair(ParameterType.ManufacturerName, "PCI Video Input"));
                                // The "B" format gives the GUID in braces, for example
                                // {00000000-0000-0000-0000-000000000000}.
                                evt.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitGuid, unitGuid.ToString("B")));
                                evt.Params.Add(new ParamValuePair(ParameterType.ProductName, productName));
                                evt.Params.Add(new ParamValuePair(ParameterType.ProductRevision, "Lantedor encoder card"));
                                evt.Params.Add(new ParamValuePair(ParameterType.ProductSerialNumber, "" + 0));
                                evt.Params.Add(new ParamValuePair(ParameterType.OnConnect_UnitIpAddress, "127.0.0.1"));
                                evt.Params.Add(new ParamValuePair(ParameterType.UnitOnline, true));
                                evt.Params.Add(new ParamValuePair(ParameterType.ExtensionUnitClass, ExtensionUnitClass.Device.ToString()));
                                evt.Params.Add(new ParamValuePair(ParameterType.ExtensionSslStatus, ExtensionSslStatus.NotSupported.ToString()));
                                evt.Params.Add(new ParamValuePair(ParameterType.AudioSupported, supportAudio));
                                evt.Params.Add(new ParamValuePair(ParameterType.IsIntegraUnit, false));
                                // Each board is reported as soon as it is found, before the loop
                                // moves on to the next one.
                                m_comAdapter.SendBackDiscoveryEvent(unitGuid, evt);

                                Trace.WriteLine(String.Format("Unit discovered: Stretch\r\n ID: {0} \r\n  Unit guid: {1}", productSerial, unitGuid));

                            }
                            else
                            {
                                Trace.WriteLine(String.Format("Unit discovery failed: Stretch\r\n BoardNumber: {0} \r\n  Message: Could not get a valid board id", i));
                            }
                        }
                    }

                    // A Stop request takes effect only here, between boards, or in the check
                    // before enumeration.
                    if (worker.CancellationPending)
                    {
                        throw new OperationCanceledException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Setting e.Cancel marks the completed event arguments as cancelled for anyone
                // handling RunWorkerCompleted.
                Trace.WriteLine("Discovery canceled");
                // Inform get that we are cancelled
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                // Any other error is logged and swallowed. The boards after the failing one are
                // not visited.
                Trace.Write(String.Format("Stretch Discovery error:\r\n{0}", ex.Message));
            }
            finally
            {
                // In finally, so the completion event is sent after a normal end, a cancel or an
                // error alike.
                m_comAdapter.SendBackDiscoveryEvent(System.Guid.Empty, new OnDiscoveryEvent(DiscoveryEventType.DiscoveryCompleted));
            }
        }

        #endregion
    }

    /// <summary>
    /// These attributes let COM clients create the adapter under a fixed CLSID, with
    /// IUnitDriverDiscovery as its default interface and IUnitDriverDiscoveryEvents as its event
    /// source.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("cc23e126-3836-4cbb-8523-6235dbbcebb6")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IUnitDriverDiscovery))]
    [ComSourceInterfaces(typeof(IUnitDriverDiscoveryEvents))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class StretchUnitDriverDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public StretchUnitDriverDiscoveryComAdapter()
            : base(new StretchUnitDriverDiscovery())
        {
            // Init receives this adapter and its dispatcher queue after the base constructor has
            // stored the new discovery.
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
