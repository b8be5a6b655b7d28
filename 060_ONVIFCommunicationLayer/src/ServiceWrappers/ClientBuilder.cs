/*
 * Builds WCF channel factories for ONVIF services and plugs a message inspector into each.
 * BuildChannelFactory picks SOAP 1.2 with or without WS-Addressing, a plain or TLS HTTP transport
 * from the address scheme, and the HTTP authentication scheme. ApplyCredentials then fills in the
 * factory's credentials and adds OnvifEndpointBehavior. That behavior registers itself as the
 * client message inspector, so every call gets the WS-Security header and any per-action headers
 * on the way out, and a fault reply is rethrown as SoapFaultException on the way in. All timeouts
 * and size limits come from the two shared ClientBuilder members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace ONVIFCommunicationLayer.ServiceWrappers
{
    /// <summary>
    /// Builds the WCF channel factories every ONVIF client uses: SOAP 1.2 over HTTP (with
    /// WS-Addressing when asked), the device's credentials by the connect parameters' method, and
    /// SOAP faults turned into <see cref="SoapFaultException"/>.
    /// </summary>
    public static class ClientBuilder
    {
        /// <summary>Send timeout of every ONVIF call.</summary>
        public static TimeSpan OnvifWCFSendTimeout = TimeSpan.FromSeconds(30);

        /// <summary>Largest reply accepted (snapshots, logs, backups).</summary>
        public const int MaxReceivedMessageSize = 16 * 1024 * 1024;

        /// <summary>
        /// Shortcut without per-action custom headers; the WS-Addressing flag still chooses the
        /// message version.
        /// </summary>
        public static ChannelFactory<T> BuildChannelFactory<T>(OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing)
        {
            return BuildChannelFactory<T>(connectParams, serviceAddress, null, useWSAddressing);
        }

        public static ChannelFactory<T> BuildChannelFactory<T>(OnvifConnectParams connectParams, string serviceAddress,
            ICustomHeaderElements customHeaderElements, bool useWSAddressing = false)
        {
            // A null or empty address is rejected before anything is built.
            if (string.IsNullOrEmpty(serviceAddress))
                throw new ArgumentException("No service address", nameof(serviceAddress));
            // Null connect parameters mean AuthenticationMethod.None: no HTTP authentication
            // scheme on the transport and no credentials.
            var method = connectParams != null ? connectParams.AuthMethod : AuthenticationMethod.None;
            var binding = CreateBinding(serviceAddress.StartsWith("https", StringComparison.OrdinalIgnoreCase),
                useWSAddressing ? MessageVersion.Soap12WSAddressing10 : MessageVersion.Soap12, method);

            var factory = new ChannelFactory<T>(binding, new EndpointAddress(serviceAddress));
            // Credentials and behaviors have to be in place before the factory opens, so they are
            // applied before the factory is returned.
            ApplyCredentials(factory, connectParams, customHeaderElements);
            return factory;
        }

        /// <summary>Gives a factory the connect parameters' credentials and the ONVIF behaviour.</summary>
        public static void ApplyCredentials<T>(ChannelFactory<T> factory, OnvifConnectParams connectParams, ICustomHeaderElements customHeaderElements)
        {
            var method = connectParams != null ? connectParams.AuthMethod : AuthenticationMethod.None;
            if (connectParams != null)
            {
                // Digest gets both the HttpDigest credential and, just below, the UserName pair.
                if (method == AuthenticationMethod.HttpDigest)
                    factory.Credentials.HttpDigest.ClientCredential = new NetworkCredential(connectParams.UserName, connectParams.Password);
                // Mono's HTTP channel takes the Digest user from UserName, as it does the Basic one.
                if (method == AuthenticationMethod.HttpBasic || method == AuthenticationMethod.HttpDigest)
                {
                    factory.Credentials.UserName.UserName = connectParams.UserName;
                    factory.Credentials.UserName.Password = connectParams.Password;
                }
                // A client certificate is attached whatever the authentication method.
                if (connectParams.ClientCertificate != null)
                    factory.Credentials.ClientCertificate.Certificate = connectParams.ClientCertificate;
            }
            // Added even when connectParams is null, so fault translation and per-action headers
            // still work without credentials.
            factory.Endpoint.Behaviors.Add(new OnvifEndpointBehavior(connectParams, customHeaderElements));
        }

        /// <summary>The binding of one ONVIF endpoint.</summary>
        public static CustomBinding CreateBinding(bool https, MessageVersion messageVersion, AuthenticationMethod method)
        {
            // UTF-8 text, with string and array quotas raised to the same 16 MiB (16,777,216
            // bytes) as the transport, so a large reply is not stopped by the reader quotas first.
            var encoding = new TextMessageEncodingBindingElement(messageVersion, Encoding.UTF8);
            encoding.ReaderQuotas.MaxStringContentLength = MaxReceivedMessageSize;
            encoding.ReaderQuotas.MaxArrayLength = MaxReceivedMessageSize;
            HttpTransportBindingElement transport = https ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
            transport.MaxReceivedMessageSize = MaxReceivedMessageSize;
            transport.MaxBufferSize = MaxReceivedMessageSize;
            // Each request opens a new HTTP connection; none is kept alive for the next call.
            transport.KeepAliveEnabled = false;
            // UsernameToken and None leave the transport's default scheme; UsernameToken
            // credentials travel in the SOAP header instead.
            if (method == AuthenticationMethod.HttpDigest)
                transport.AuthenticationScheme = AuthenticationSchemes.Digest;
            else if (method == AuthenticationMethod.HttpBasic)
                transport.AuthenticationScheme = AuthenticationSchemes.Basic;
            // Open, send, receive and close all use OnvifWCFSendTimeout as read when the binding
            // is built, so changing that field affects only bindings created afterwards.
            return new CustomBinding(encoding, transport)
            {
                SendTimeout = OnvifWCFSendTimeout,
                ReceiveTimeout = OnvifWCFSendTimeout,
                OpenTimeout = OnvifWCFSendTimeout,
                CloseTimeout = OnvifWCFSendTimeout
            };
        }

        /// <summary>
        /// A channel from <paramref name="factory"/>, or null after <paramref name="onFailure"/> got
        /// the reason when none can be made.
        /// </summary>
        public static T GetServiceChannel<T>(ChannelFactory<T> factory, OnvifConnectParams connectParams, string serviceAddress,
            Action<Exception> onFailure)
        {
            try
            {
                return factory.CreateChannel();
            }
            catch (Exception e)
            {
                // The error goes to onFailure when one is given, and the caller gets default(T),
                // which is null for interface channel types, instead of an exception.
                onFailure?.Invoke(e);
                return default(T);
            }
        }
    }

    /// <summary>
    /// Adds the WS-Security UsernameToken (timestamps in device time), the custom headers of an
    /// action, and turns a fault reply into a <see cref="SoapFaultException"/> carrying the parsed fault.
    /// </summary>
    public class OnvifEndpointBehavior : IEndpointBehavior, IClientMessageInspector
    {
        /// <summary>
        /// WS-Security namespaces and the token value types written into the Security header.
        /// </summary>
        private const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string DigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string NonceType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        private readonly OnvifConnectParams m_connectParams;
        private readonly ICustomHeaderElements m_customHeaders;

        public OnvifEndpointBehavior(OnvifConnectParams connectParams, ICustomHeaderElements customHeaders)
        {
            m_connectParams = connectParams;
            m_customHeaders = customHeaders;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        /// <summary>
        /// Registering this object as its own message inspector makes BeforeSendRequest and
        /// AfterReceiveReply run on every call through the factory's channels.
        /// </summary>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { clientRuntime.MessageInspectors.Add(this); }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // The token is added only for the UsernameToken method with a non-empty user name; a
            // null password is digested as an empty string.
            if (m_connectParams != null && m_connectParams.AuthMethod == AuthenticationMethod.UsernameToken &&
                !string.IsNullOrEmpty(m_connectParams.UserName))
                request.Headers.Add(new UsernameTokenHeader(m_connectParams.UserName, m_connectParams.Password ?? string.Empty,
                    DateTime.UtcNow + m_connectParams.TimeDiff));

            List<MessageHeader> headers;
            // Per-action headers are looked up by the request's Action. A request without an
            // Action, or without an entry for it, gets none, and the same header objects are added
            // to every matching request.
            if (m_customHeaders != null && m_customHeaders.ActionToHeaderElementsDict != null && request.Headers.Action != null &&
                m_customHeaders.ActionToHeaderElementsDict.TryGetValue(request.Headers.Action, out headers))
                foreach (var header in headers)
                    request.Headers.Add(header);
            // No correlation state is returned; AfterReceiveReply does not use it.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // Normal replies pass through untouched; only faults are inspected.
            if (reply == null || !reply.IsFault)
                return;
            // Reading a message consumes it, so the reply is buffered first. One copy is turned
            // into XML for parsing, and a second replaces reply so that an unread message is left
            // for WCF when no exception is thrown.
            var buffer = reply.CreateBufferedCopy(MaxSize);
            string xml;
            using (var copy = buffer.CreateMessage())
                xml = copy.ToString();
            reply = buffer.CreateMessage();
            var fault = SoapFault.ParseXml(xml);
            // When the parsed fault reports a fault, SoapFaultException replaces WCF's own fault
            // handling. Its inner FaultException carries the reason text, or "SOAP fault" when
            // there is none.
            if (fault.IsThereAFault())
                throw new SoapFaultException(fault, new FaultException(fault.Reason ?? "SOAP fault"));
        }

        /// <summary>
        /// Same 16 MiB limit as the transport, so buffering a fault reply never needs more than the
        /// transport already accepted.
        /// </summary>
        private const int MaxSize = ClientBuilder.MaxReceivedMessageSize;

        /// <summary>wsse:Security with a UsernameToken and a PasswordDigest (ONVIF Core, 5.12).</summary>
        private class UsernameTokenHeader : MessageHeader
        {
            /// <summary>
            /// All four values are fixed at construction. BeforeSendRequest builds a new header per
            /// request, so each request carries a new nonce and timestamp.
            /// </summary>
            private readonly string m_user, m_digest, m_nonce, m_created;

            public UsernameTokenHeader(string user, string password, DateTime created)
            {
                m_user = user;
                // 16 random bytes from the cryptographic generator; the raw bytes, not their
                // Base64 text, go into the digest.
                var nonce = new byte[16];
                using (var rng = RandomNumberGenerator.Create())
                    rng.GetBytes(nonce);
                m_nonce = Convert.ToBase64String(nonce);
                // 24 characters in UTC with milliseconds and a literal Z; this exact text is both
                // hashed and sent.
                m_created = created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                var createdBytes = Encoding.UTF8.GetBytes(m_created);
                var passwordBytes = Encoding.UTF8.GetBytes(password);
                // The digest is Base64(SHA-1(nonce + created + password)). With a 5-byte password
                // the buffer is 16 + 24 + 5 = 45 bytes, and the 20-byte hash gives 28 Base64
                // characters.
                var all = new byte[nonce.Length + createdBytes.Length + passwordBytes.Length];
                Buffer.BlockCopy(nonce, 0, all, 0, nonce.Length);
                Buffer.BlockCopy(createdBytes, 0, all, nonce.Length, createdBytes.Length);
                Buffer.BlockCopy(passwordBytes, 0, all, nonce.Length + createdBytes.Length, passwordBytes.Length);
                using (var sha = SHA1.Create())
                    m_digest = Convert.ToBase64String(sha.ComputeHash(all));
            }

            public override string Name => "Security";
            public override string Namespace => WsseNs;
            /// <summary>
            /// The device has to process this header or reject the message.
            /// </summary>
            public override bool MustUnderstand => true;

            /// <summary>
            /// Writes UsernameToken with Username, the digest Password, the Base64 Nonce, and
            /// Created in the wsu namespace. WCF writes the enclosing Security element from Name
            /// and Namespace.
            /// </summary>
            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                writer.WriteStartElement("UsernameToken", WsseNs);
                writer.WriteElementString("Username", WsseNs, m_user);
                writer.WriteStartElement("Password", WsseNs);
                writer.WriteAttributeString("Type", DigestType);
                writer.WriteString(m_digest);
                writer.WriteEndElement();
                writer.WriteStartElement("Nonce", WsseNs);
                writer.WriteAttributeString("EncodingType", NonceType);
                writer.WriteString(m_nonce);
                writer.WriteEndElement();
                writer.WriteElementString("Created", WsuNs, m_created);
                writer.WriteEndElement();
            }
        }
    }
}
