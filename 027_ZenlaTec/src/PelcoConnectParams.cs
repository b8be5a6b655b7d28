using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using UnitDriverCommon;

namespace ZenlaTec
{
    /// <summary>
    /// Connect parameters of a Dranetia (Pelco device-side) service client: the unit's connect
    /// parameters plus the login session and the client certificate.
    /// </summary>
    public class DranetiaConnectParams : ConnectParams
    {
        public DranetiaConnectParams()
        {
        }

        public DranetiaConnectParams(ConnectParams connectParams)
        {
            connectParams?.CopyInto(this);
        }

        /// <summary>Login id returned by UserLogin; 0 when not logged in.</summary>
        public int LoginId { get; set; }

        /// <summary>Client certificate for HTTPS, or null.</summary>
        public X509Certificate2 ClientCertificate { get; set; }
    }

    /// <summary>
    /// Connect parameters of a Pelco VMS service client.
    /// </summary>
    public class PelcoConnectParams : DranetiaConnectParams
    {
        public PelcoConnectParams()
        {
        }

        public PelcoConnectParams(ConnectParams connectParams) : base(connectParams)
        {
        }
    }

    /// <summary>
    /// Adds the HTTP Basic authorization of the connect params to every outgoing request.
    /// </summary>
    public class PelcoHeaderMessageInspector : IEndpointBehavior, IClientMessageInspector
    {
        private readonly DranetiaConnectParams m_connectParams;

        public PelcoHeaderMessageInspector(DranetiaConnectParams connectParams)
        {
            m_connectParams = connectParams;
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            object property;
            HttpRequestMessageProperty httpRequest;
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out property))
            {
                httpRequest = (HttpRequestMessageProperty)property;
            }
            else
            {
                httpRequest = new HttpRequestMessageProperty();
                request.Properties.Add(HttpRequestMessageProperty.Name, httpRequest);
            }
            var authInfo = Encoding.UTF8.GetBytes($"{m_connectParams.UserName}:{m_connectParams.Password}");
            httpRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(authInfo);
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    /// <summary>
    /// Builds the channel factories of the Dranetia service clients.
    /// </summary>
    public static class DranetiaClientBuilder
    {
        public static ChannelFactory<TChannel> BuildChannelFactory<TChannel>(Binding binding, Uri serviceAddress, DranetiaConnectParams connectParams)
        {
            var factory = new ChannelFactory<TChannel>(binding, new EndpointAddress(serviceAddress));
            if (connectParams.ClientCertificate != null)
            {
                factory.Credentials.ClientCertificate.Certificate = connectParams.ClientCertificate;
            }
            factory.Endpoint.Behaviors.Add(new PelcoHeaderMessageInspector(connectParams));
            return factory;
        }
    }

    /// <summary>
    /// Builds the channel factories of the Pelco service clients and sets up generated clients.
    /// </summary>
    public static class PelcoClientBuilder
    {
        public static ChannelFactory<TChannel> BuildChannelFactory<TChannel>(Binding binding, Uri serviceAddress, PelcoConnectParams connectParams)
        {
            return DranetiaClientBuilder.BuildChannelFactory<TChannel>(binding, serviceAddress, connectParams);
        }

        /// <summary>
        /// Sets the client certificate of the connect params on a generated client; false when
        /// there is none.
        /// </summary>
        public static bool SetClientAuthentication<TChannel>(this ClientBase<TChannel> client, DranetiaConnectParams connectParams) where TChannel : class
        {
            if (client == null || connectParams == null || connectParams.ClientCertificate == null)
            {
                return false;
            }
            client.ClientCredentials.ClientCertificate.Certificate = connectParams.ClientCertificate;
            return true;
        }
    }
}
