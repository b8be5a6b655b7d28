using System;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Diagnostics;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.VideoSurveillance.PtzManagement;
using Lantedor.VideoSurveillance.UnitControl.AgentToHostInterface;

namespace Lantedor.Archiver
{
    /// <summary> Ptz manager. </summary>
    /// <remarks>
    /// Class handling Ptz commands. This class inherits from LantedorService
    /// to benefit from logging and the service portal.
    /// </remarks>
    public class PtzManager : LantedorService, IPTZ, IArchiverAgentService
    {
        /// <summary>
        /// Stays null until SetPtzControl is called; the queued lambdas dereference it on the
        /// worker thread, so a command queued before that call throws there and only a warning is
        /// logged.
        /// </summary>
        private IPtzControl m_ptzControl;
        /// <summary>
        /// Null means the agent runs standalone: ControlPtz then drops every command without
        /// validation or a log entry.
        /// </summary>
        private PtzManagementAgent m_ptzAuthorization;
        private PtzDataProxyBridge m_ptzDataProxyBridge;

        public Guid AgentId { get; private set; }

        /// <summary> Gets a value indicating whether this object is valid. </summary>
        /// <value> True if this object is valid, false if not. </value>
        public bool IsValid
        {
            get { return true; }
        }

        /// <summary> Gets or sets the worker thread. </summary>
        /// <value> The worker thread. </value>
        public IArchiverAgentWorkerThread WorkerThread { get; set; }

        /// <summary> Called when [dispose]. </summary>
        protected override void OnDispose()
        {
            // Disconnect the event.
            if (m_ptzAuthorization != null)
            {
                // Unsubscribe before disposing so no idle action raised during teardown can queue
                // work that reaches a cleared m_ptzControl.
                m_ptzAuthorization.PtzActionOnIdle -= OnPtzActionOnIdle;
                m_ptzAuthorization.Dispose();
                m_ptzAuthorization = null;
            }

            m_ptzControl = null;
        }

        /// <summary> Handles the PtzActionOnIdle event by executing the idle command. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="args">  Event information holding the command. </param>
        private void OnPtzActionOnIdle(object sender, EventArgs<IPtzCommand> args)
        {
            // The event is raised by the authorization agent; execution is moved onto the worker
            // thread so the camera call runs on the same thread as commands approved in
            // ControlPtz.
            this.WorkerThread.Push(
                () =>
                {
                    // An exception thrown on the worker thread would escape the queued action, so
                    // failures are logged here instead.
                    try
                    {
                        IPtzCommand command = args.Data;
                        // Unlike ControlPtz, this call passes the command's CameraId as the first
                        // argument rather than an encoder id.
                        m_ptzControl.ControlPtz(command.CameraId, (int)command.CommandType, command.Parameter1, command.Parameter2, command.Parameter3);
                    }
                    catch (Exception e)
                    {
                        ServiceLogger.TraceWarning(e, "Exception in ControlPtz");
                    }
                });
        }

        /// <summary> Control ptz. </summary>
        /// <param name="completePtzCommand"> Complete command. </param>
        public void ControlPtz( CompletePtzCommand completePtzCommand )
        {
            try
            {
                // This check comes before any use of the command, so a null command is also
                // silently ignored in standalone mode.
                if(m_ptzAuthorization == null)
                {
                    return; //Agent is in standalone!
                }

                // First, if CameraId is empty, we should find the camera guid from the collection id.
                if ( completePtzCommand.CameraId == Guid.Empty )
                {
                    // Only an empty CameraId triggers the lookup; if the encoder is unknown, the
                    // command still goes to validation with an empty CameraId.
                    ProxyBufferVideoEncoderDevice encoder = m_ptzAuthorization.ProxyBuffer.GetEncoder( completePtzCommand.EncoderId );
                    if ( encoder == null )
                    {
                        ServiceLogger.TraceWarning( "CompletePtzCommand had empty CameraId and nonexistant CollectionId {0}",
                            completePtzCommand.EncoderId );
                    }
                    else
                    {
                        // Set camera Guid from the command.
                        completePtzCommand.SetCameraId( encoder.CameraId );
                    }
                }

                // Insert in the authorization
                PtzManagementCommandStatus status = m_ptzAuthorization.ValidatePtzCommand( completePtzCommand );
                // Only Ok queues the command; every other status is logged at debug
                // level and the command is dropped.
                if ( status == PtzManagementCommandStatus.Ok )
                {
                    // Execute it.
                    this.WorkerThread.Push(
                        () =>
                        {
                            try
                            {
                                // The command object is captured by the lambda and read later on
                                // the worker thread, so it must not be changed after this call
                                // returns.
                                m_ptzControl.ControlPtz( completePtzCommand.EncoderId, (int)completePtzCommand.CommandType,
                                    completePtzCommand.Parameter1, completePtzCommand.Parameter2, completePtzCommand.Parameter3 );
                            }
                            catch ( Exception e )
                            {
                                ServiceLogger.TraceWarning( e, "Exception in ControlPtz" );
                            }
                        } );
                }
                else
                {
                    ServiceLogger.TraceDebug( "Ptz command dropped {0}", status );
                }
            }
            catch ( Exception e )
            {
                // The null-conditional operators keep this log line from throwing again when the
                // command itself was null.
                ServiceLogger.TraceWarning( e, "Unable to send Ptz command to camera {0} encoder {1}",
                    completePtzCommand?.CameraId ?? Guid.Empty, completePtzCommand?.EncoderId ?? Guid.Empty );
            }
        }

        /// <summary> Sets ptz data proxy. </summary>
        /// <param name="ptzProxyUri"> URI of the ptz proxy. </param>
        public void SetPtzDataProxy( string ptzProxyUri )
        {
            // The bridge and the authorization agent are created once; later calls only change the
            // proxy URI on the existing bridge.
            if ( m_ptzDataProxyBridge == null )
            {
                m_ptzDataProxyBridge = new PtzDataProxyBridge( this.ServicePortal );
                m_ptzAuthorization = new PtzManagementAgent( m_ptzDataProxyBridge, this.ServiceLogger );
                m_ptzAuthorization.PtzActionOnIdle += OnPtzActionOnIdle;
            }

            m_ptzDataProxyBridge.SetPtzProxyServiceUri( ptzProxyUri );
        }

        /// <summary> Sets a ptz management agent. </summary>
        /// <param name="ptzManagementAgent"> The ptz management agent. </param>
        internal void SetPtzManagementAgent( PtzManagementAgent ptzManagementAgent )
        {
            // Any previous agent is replaced without being unsubscribed or disposed, and a null
            // argument throws on the next line.
            m_ptzAuthorization = ptzManagementAgent;
            m_ptzAuthorization.PtzActionOnIdle += OnPtzActionOnIdle;
        }

        /// <summary> Sets ptz control. </summary>
        /// <param name="agentId"> Identifier for the agent. </param>
        /// <param name="ptz">     The ptz. </param>
        internal void SetPtzControl( Guid agentId, IPtzControl ptz )
        {
            this.AgentId = agentId;
            m_ptzControl = ptz;
        }
    }
}
