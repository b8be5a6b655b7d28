// Stand-in for an OnSSI Ocularis server's channel service (028 OnSSIUnitDriver): answers, over
// SOAP 1.1 (basicHttpBinding) at /ChannelService.svc on 127.0.0.1, Login, Logout, Heartbeat,
// GetChannels, SubscribeChannel and UnsubscribeChannel from its own user, sessions and channel list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Devices
{
    /// <summary>Devices OnSsiChannelService PORT: user admin/admin, two channels of one camera each.</summary>
    public sealed class OnSsiChannelService : IDevice
    {
        public static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace Tns = "http://tempuri.org/";
        public static readonly XNamespace Dc = "http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary";
        public static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly object m_lock = new object();

        // ---- the server's state
        public string UserName = "admin";
        public string Password = "admin";
        /// <summary>The channel list: channel name, then the id and name of its one camera.</summary>
        public readonly List<string[]> Channels = new List<string[]>
        {
            new[] { "Channel 1", "cam-lobby", "Lobby" },
            new[] { "Channel 2", "cam-dock", "Loading dock" },
        };
        public readonly HashSet<string> Sessions = new HashSet<string>();
        public readonly HashSet<string> Subscribed = new HashSet<string>();
        public readonly List<string> Calls = new List<string>();

        public int Port { get; private set; }
        public string ServiceUri { get { return "http://127.0.0.1:" + Port + "/ChannelService.svc"; } }

        public void Start(IPAddress address, int[] ports)
        {
            Port = ports[0];
            if (Port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(address, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            m_listener.Prefixes.Add("http://" + address + ":" + Port + "/");
            m_listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "OnSSI channel service stand-in" }.Start();
        }

        public void Dispose()
        {
            try { m_listener.Stop(); } catch (Exception) { }
            m_listener.Close();
        }

        public string[] CallsSoFar()
        {
            lock (m_lock)
                return Calls.ToArray();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                // The operation is read from the body's first element and the SOAPAction header is
                // ignored, whereas a WCF basicHttpBinding service picks the operation by that
                // header.
                var operation = XDocument.Parse(body).Root.Element(S + "Body").Elements().First();
                XElement result;
                lock (m_lock)
                {
                    Calls.Add(operation.Name.LocalName);
                    result = Operation(operation);
                }
                var reply = new XElement(Tns + (operation.Name.LocalName + "Response"),
                    new XElement(Tns + (operation.Name.LocalName + "Result"),
                        new XAttribute(XNamespace.Xmlns + "a", Dc), new XAttribute(XNamespace.Xmlns + "i", Xsi), result.Elements()));
                var envelope = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XElement(S + "Body", reply));
                var bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
                response.StatusCode = 200;
                response.ContentType = "text/xml; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("OnSsiChannelService: " + e.Message);
                // A failure here answers status 500 with an empty body, whereas a WCF service
                // answers with a SOAP fault envelope.
                try { response.StatusCode = 500; response.Close(); } catch (Exception) { }
            }
        }

        private static string Field(XElement parent, string name)
        {
            var element = parent == null ? null : parent.Element(Dc + name);
            return element == null ? null : element.Value;
        }

        /// <summary>The result's members, in data contract order (base members first, then by name).</summary>
        private XElement Operation(XElement request)
        {
            var argument = request.Elements().FirstOrDefault();
            var result = new XElement("result");
            string token;
            switch (request.Name.LocalName)
            {
                case "Login":
                    if (Field(argument, "Username") != UserName || Field(argument, "Password") != Password)
                        return Result(result, "Invalid user name or password", new XElement(Dc + "SessionToken", string.Empty));
                    token = Guid.NewGuid().ToString("N");
                    Sessions.Add(token);
                    return Result(result, "Ok", new XElement(Dc + "SessionToken", token));
                case "Logout":
                    return Result(result, Sessions.Remove(argument.Value) ? "Ok" : "Invalid session");
                case "Heartbeat":
                    return Result(result, Sessions.Contains(argument.Value) ? "Ok" : "Invalid session");
                case "GetChannels":
                    if (!Sessions.Contains(argument.Value))
                        return Result(result, "Invalid session");
                    return Result(result, "Ok", new XElement(Dc + "Channels", Channels.Select(c =>
                        new XElement(Dc + "ChannelData",
                            new XElement(Dc + "Name", c[0]),
                            new XElement(Dc + "View", new XElement(Dc + "Cameras",
                                new XElement(Arrays + "KeyValueOfstringCameraDataSkrRefdC",
                                    new XElement(Arrays + "Key", c[1]),
                                    new XElement(Arrays + "Value", new XElement(Dc + "Id", c[1]), new XElement(Dc + "Name", c[2])))))))));
                case "SubscribeChannel":
                case "UnsubscribeChannel":
                    var channel = Field(argument, "ChannelName");
                    if (!Sessions.Contains(Field(argument, "SessionToken")))
                        return Result(result, "Invalid session");
                    if (!Channels.Any(c => c[0] == channel))
                        return Result(result, "Unknown channel");
                    if (request.Name.LocalName == "UnsubscribeChannel")
                        return Result(result, Subscribed.Remove(channel) ? "Ok" : "Not subscribed");
                    Subscribed.Add(channel);
                    return Result(result, "Ok", new XElement(Dc + "VideoUrl", "rtsp://127.0.0.1:" + Port + "/" + Uri.EscapeDataString(channel)));
                default:
                    throw new InvalidOperationException("unknown operation " + request.Name.LocalName);
            }
        }

        private static XElement Result(XElement result, string response, params XElement[] members)
        {
            result.Add(new XElement(Dc + "Response", response), members);
            return result;
        }
    }
}
