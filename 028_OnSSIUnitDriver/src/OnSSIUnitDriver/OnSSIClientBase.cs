using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;

using Microsoft.Ccr.Core;

using OnSSIUnitDriver.OnSSIServiceReference;

using OnSSIService;

using UnitDriverCommon;

namespace OnSSIUnitDriver
{
    /// <summary>
    /// The base class for one SSI communication methods
    /// </summary>
    public abstract class OnSSIClientBase : IDisposable
    {
        #region Protected CallInNewClient methods
        /// <summary>
        /// Builds a new client of type <see cref="ChannelServiceClientCcr"/> and passes to passed in callback which should
        /// call various async functions on the client.
        /// </summary>
        /// <param name="toCall">The batch of calls to make on the <see cref="ChannelServiceClient"/></param>
        protected void CallInNewClient(CallInContextDelegate toCall)
        {
            // A new client is built and closed for each batch. No client outlives a call to this
            // method.
            using (ChannelServiceClientCcr client = BuildClient())
            {
                // If toCall throws, the Close/Abort handling below is skipped and only the using
                // block's Dispose runs.
                toCall(client);

                try
                {
                    client.Close();
                }
                catch (CommunicationException)
                {
                    // Communication and timeout failures during Close are absorbed after Abort.
                    // Any other exception is aborted and then rethrown.
                    client.Abort();
                }
                catch (TimeoutException)
                {
                    client.Abort();
                }
                catch (Exception)
                {
                    client.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a <see cref="ChannelServiceClientCcr"/> with the necessary <see cref="Binding"/> and <see cref="OnSSIServiceUri"/>.
        /// </summary>
        /// <returns>A <see cref="ChannelServiceClientCcr"/> to use to communicate with the unit.</returns>
        protected ChannelServiceClientCcr BuildClient()
        {
            // OnSSIServiceUri is read at build time, so it must be set first. A later change
            // affects only clients built after it.
            EndpointAddress ep = new EndpointAddress(OnSSIServiceUri);
            return new ChannelServiceClientCcr(m_onSSIBinding, ep);
        }

        /// <summary>
        /// Contructs a common login request for the driver.
        /// </summary>
        /// <param name="connectParams">The <see cref="ConnectParams"/> for which to access a unit.</param>
        /// <returns>A <see cref="LoginRequest"/> constructed from the passed in <see cref="ConnectParams"/>.</returns>
        protected OnSSIUnitDriver.OnSSIServiceReference.LoginRequest BuildLoginRequest(ConnectParams connectParams)
        {
            // Only the host of ServiceUri is sent. Its scheme, port and path are ignored here, and
            // a relative or malformed URI throws UriFormatException.
            Uri uri = new Uri(connectParams.ServiceUri);
            return new OnSSIUnitDriver.OnSSIServiceReference.LoginRequest
            {
                OcularisIp = uri.Host,
                Username = connectParams.UserName,
                Password = connectParams.Password,
                SessionType = SessionType.ChannelUser,
                Protocol = "rtsp",
                Width = 720,
                Height = 480,
                Cols = 1,
                Rows=1
            };
        }

        /// <summary>
        /// The batch of calls made on a newly built client.
        /// </summary>
        protected delegate void CallInContextDelegate(ChannelServiceClientCcr client);
        #endregion Protected CallInNewClient methods

        #region Public properties

        /// <summary>
        /// Gets or sets the <see cref="Uri"/> of the service on the server.
        /// </summary>
        public Uri OnSSIServiceUri { get; set; }

        /// <summary>
        /// Gets or sets the session token used to make calls to the server.
        /// </summary>
        public string SessionToken { get; set; }

        /// <summary>
        /// Gets the host of the server.
        /// </summary>
        public string ServerUrl { get { return OnSSIServiceUri.Host; } }

        /// <summary>
        /// Gets the port of the server.
        /// </summary>
        public int ServerPort { get { return  OnSSIServiceUri.Port; } }
        #endregion Public Properties

        #region Protected Variables

        /// <summary>
        /// Indicates whether or not this client has been disposed yet.
        /// </summary>
        protected bool m_disposed;

        #endregion Protected Variables

        Binding m_onSSIBinding;

        /// <summary>
        /// Constructs an <see cref="OnSSIClientBase"/> with a <see cref="Binding"/>
        /// </summary>
        /// <param name="onSSIBinding">The binding with which to talk to the unit.</param>
        public OnSSIClientBase(Binding onSSIBinding)
        {
            // Every client built by this instance shares this binding.
            m_onSSIBinding = onSSIBinding;
        }

        /// <summary>
        /// Destructor for the <see cref="OnSSIClientBase"/> class.
        /// </summary>
        ~OnSSIClientBase()
        {
            // The finalizer passes false, which tells Dispose the call is not coming from user
            // code.
            Dispose(false);
        }

        /// <summary>
        /// Disposed the <see cref="OnSSIClientBase"/> to remove the managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Required order, only Dispose is part of the public interface.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Disposes of the managed and unmanaged resources of the <see cref="OnSSIClientBase"/> class.
        /// </summary>
        /// <remarks>
        /// The Dispose interface method.  This function takes a Boolean parameter, "disposing",
        /// indicating whether the call is being made from within the destructor, or Dispose itself.
        /// </remarks>
        public void Dispose(bool disposing)
        {
            // Dispose only sets the flag, so repeated calls and the finalizer have no further
            // effect.
            if (!m_disposed)
            {
                // Clean up resources
                m_disposed = true;
            }
        }
    }
}
