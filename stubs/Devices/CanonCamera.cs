// Stand-in for a Canon network camera (driver 022 CanonUnitDriver): the ONVIF camera stand-in
// (OnvifDevice, by composition) plus, on the same port, the camera's settings page admin/-set-,
// which reads and writes its settings by name (the driver uses dh00-N, the bit-rate mode of the
// N-th H.264 stream: 0 variable, 1 constant, as the driver reads it). Not the vendor's firmware.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Devices
{
    /// <summary>
    /// Devices CanonCamera PORT: ONVIF (SOAP, WS-UsernameToken) and GET admin/-set- (Basic
    /// authentication when credentials are set): "el=NAME,NAME" reads ("valNAME=VALUE" lines), other
    /// "NAME=VALUE" arguments write; a name it does not hold gives a setting error (c005). Replies
    /// are "key=value" lines ending with "end".
    /// </summary>
    public sealed class CanonCamera : IDevice
    {
        private static readonly string[] Fixed = { "lg", "em", "el", "pt" };
        public readonly OnvifDevice Onvif = new OnvifDevice { Manufacturer = "Canon", Model = "VB-H45", ServiceCapabilities = true };
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string> { { "dh00-0", "1" }, { "dh00-1", "1" } };
        public readonly List<string> Requests = new List<string>();
        private string m_user, m_password;

        public CanonCamera()
        {
            Onvif.VendorHttp = Http;
        }

        public int Port { get { return Onvif.Port; } }

        public void SetCredentials(string user, string password)
        {
            Onvif.SetCredentials(user, password);
            m_user = user;
            m_password = password;
        }

        public void Start(IPAddress address, int[] ports)
        {
            Onvif.Start(address, ports);
        }

        public void Dispose()
        {
            Onvif.Dispose();
        }

        private bool Http(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "GET" || context.Request.Url.AbsolutePath.Trim('/') != "admin/-set-")
                return false;
            var response = context.Response;
            string body;
            var authorization = context.Request.Headers["Authorization"] ?? string.Empty;
            if (m_user != null && authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m_user + ":" + m_password)))
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"Canon\"");
                body = "401 Unauthorized\n";
            }
            else
            {
                lock (Requests)
                {
                    Requests.Add(context.Request.Url.PathAndQuery);
                    body = Answer(context.Request.QueryString);
                }
            }
            var bytes = Encoding.ASCII.GetBytes(body);
            response.ContentType = "text/plain";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
            return true;
        }

        private string Answer(System.Collections.Specialized.NameValueCollection query)
        {
            var names = (query["el"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var writes = query.AllKeys.Where(k => k != null && !Fixed.Contains(k)).ToList();
            if (names.Concat(writes).Any(n => !Settings.ContainsKey(n)))
                return "status=2\nsettingerror=c005\nend\n";
            foreach (var name in writes)
                Settings[name] = query[name];
            return "status=0\n" + string.Concat(names.Select(n => "val" + n + "=" + Settings[n] + "\n")) + (writes.Any() ? "reboot=0\n" : string.Empty) + "end\n";
        }
    }
}
