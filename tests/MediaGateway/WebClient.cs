using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests.MediaGateway
{
    /// <summary>
    /// A web client of one agent: it opens its SignalR connection, signs its requests with a web
    /// token, posts a stream of the camera and reads the hub calls the agent makes to it. Disposing
    /// it deletes the stream and waits until the role no longer counts it.
    /// </summary>
    public sealed class WebClient : IDisposable
    {
        private readonly MediaGatewaySession m_session;
        private readonly HttpClient m_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly HttpResponseMessage m_connection;
        private readonly StreamReader m_events;
        private readonly string m_base;
        private Task<string> m_pending;

        public WebClient(MediaGatewaySession session, int port, string token)
        {
            m_session = session;
            m_base = $"http://127.0.0.1:{port}/Media/";
            m_http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            m_connection = m_http.GetAsync(m_base + "signalr/connect", HttpCompletionOption.ResponseHeadersRead).Result;
            m_events = new StreamReader(m_connection.Content.ReadAsStreamAsync().Result);
            ConnectionId = Regex.Match(m_events.ReadLine(), "\"C\":\"([^\"]+)\"").Groups[1].Value;
        }

        public string ConnectionId { get; }
        public Guid StreamId { get; private set; }

        /// <summary>POST api/v1/streams for the camera in MJPEG; the answer's status.</summary>
        public HttpStatusCode PostStream()
        {
            var answer = Send(HttpMethod.Post, "streams", $"{{\"camera\":\"{MediaGatewaySession.Camera}\",\"signalRConnectionId\":\"{ConnectionId}\",\"supportedVideoFormats\":[\"Mjpeg\"],\"resolutionSource\":\"UseInputStream\",\"fpsSource\":\"UseInputStream\"}}");
            if (answer.Item1 == HttpStatusCode.Created)
                StreamId = Guid.Parse(Regex.Match(answer.Item2, "\"streamId\":\"([^\"]+)\"").Groups[1].Value);
            return answer.Item1;
        }

        public Tuple<HttpStatusCode, string> Send(HttpMethod method, string path, string json = null)
        {
            var request = new HttpRequestMessage(method, m_base + "api/v1/" + path);
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            using (var answer = m_http.SendAsync(request).Result)
                return Tuple.Create(answer.StatusCode, answer.Content.ReadAsStringAsync().Result);
        }

        public byte[] Fetch(string path)
        {
            using (var answer = m_http.GetAsync(m_base + "api/v1/" + path).Result)
            {
                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                return answer.Content.ReadAsByteArrayAsync().Result;
            }
        }

        /// <summary>The next hub call to the client naming the method (and holding the text), or null when none comes in time.</summary>
        public string Next(string method, string holding = "", int milliseconds = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end)
            {
                m_pending = m_pending ?? m_events.ReadLineAsync();
                if (!m_pending.Wait(end - DateTime.UtcNow))
                    return null;
                var line = m_pending.Result;
                m_pending = null;
                if (line == null)
                    return null;
                if (line.Contains($"\"M\":\"{method}\"") && line.Contains(holding))
                    return line;
            }
            return null;
        }

        public void Dispose()
        {
            if (StreamId != Guid.Empty)
            {
                Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Delete, $"streams/{StreamId}").Item1);
                for (int i = 0; i < 40 && m_session.Redirect(Guid.Parse(MediaGatewaySession.Camera)) != MediaGatewaySession.RtspPort; i++)
                    Thread.Sleep(250);
            }
            m_connection.Dispose();
            m_http.Dispose();
        }
    }
}
