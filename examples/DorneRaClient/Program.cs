// Example caller of 057 DorneRa: does what the native driver that hosts the COM class does. It
// creates DorneRa.AxisWSClientProxy by type name (no COM here), connects the class's
// IAxisWSClientProxyCallbacks events to a sink by name (as a COM connection point would), fills a
// RequestContext/ConnectionInfo and runs one IAxisWSClientProxy call, printing every callback.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DorneRa;

namespace DorneRaClient
{
    public static class Program
    {
        public const string ProxyType = "DorneRa.AxisWSClientProxy, DorneRa";

        /// <summary>
        /// DorneRaClient ADDRESS PORT USER PASSWORD JOB [ARGS] [digest=false] [timeout=MS]
        /// JOB: services | events NAMESPACE[,NAMESPACE...] | lights | setlight STATE(0 on,1 off,2 sync) LIGHTTYPE(1 IR)
        /// </summary>
        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        public static int Run(string[] args, TextWriter output)
        {
            // Any argument containing '=' is an option wherever it stands, so "timeout=500" may
            // come before ADDRESS without shifting words[0..4].
            var options = args.Where(a => a.Contains("=")).ToArray();
            var words = args.Where(a => !a.Contains("=")).ToArray();
            // The five words are ADDRESS PORT USER PASSWORD JOB. Exit code 2 marks a usage error,
            // the same code an unknown job gives.
            if (words.Length < 5)
            {
                output.WriteLine("usage: DorneRaClient ADDRESS PORT USER PASSWORD services|events NS[,NS]|lights|setlight STATE TYPE [digest=false] [timeout=MS]");
                return 2;
            }
            // Returns the text after the first option whose "key=" prefix matches ignoring case,
            // otherwise the fallback. For example, "Timeout=3000" gives "3000" for key "timeout".
            string Option(string key, string fallback) =>
                options.Where(o => o.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase)).Select(o => o.Substring(key.Length + 1)).DefaultIfEmpty(fallback).First();

            // The true flag makes Type.GetType throw when the assembly or type cannot be found,
            // instead of returning null.
            var proxy = (IAxisWSClientProxy)Activator.CreateInstance(Type.GetType(ProxyType, true));
            var sink = new CallbackSink(output);
            // Each public event of the proxy is bound to the sink method of the same name on the
            // callbacks interface. Events with no such method stay unbound, and CreateDelegate
            // throws when a signature differs.
            foreach (var evt in proxy.GetType().GetEvents())
            {
                var method = typeof(IAxisWSClientProxyCallbacks).GetMethod(evt.Name);
                if (method != null)
                    evt.AddEventHandler(proxy, Delegate.CreateDelegate(evt.EventHandlerType, sink, method));
            }
            // The timeout bounds the proxy's transaction and, with 5000 ms added, the wait for a
            // callback below; the default 10000 gives a 15000 ms wait.
            var timeout = int.Parse(Option("timeout", "10000"));
            proxy.TransactionTimeout = timeout;

            // Both GUIDs are new on each run. The sink prints the context's MessageId, so replies
            // show message=1.
            var context = new RequestContext
            {
                UnitGuid = Guid.NewGuid(),
                EntityGuid = Guid.NewGuid(),
                MessageId = 1,
                ConnectionInfo = new ConnectionInfo
                {
                    IpAddress = words[0],
                    Port = ushort.Parse(words[1]),
                    UserName = words[2],
                    Password = words[3],
                    IsUsingDigest = bool.Parse(Option("digest", "true")),
                    IsHttpSecure = false
                }
            };
            // Each job starts one call, and its answer is awaited below through the sink. "events"
            // with no namespace word sends an empty array; "setlight" reads words[5] and words[6]
            // as integers.
            switch (words[4].ToLowerInvariant())
            {
                case "services": proxy.GetSupportedServicesAsync(context); break;
                case "events": proxy.GetSupportedEventsAsync(words.Length > 5 ? words[5].Split(',') : new string[0], context); break;
                case "lights": proxy.GetSupportedLightsAsync(context); break;
                case "setlight": proxy.SetLightAsync(int.Parse(words[5]), int.Parse(words[6]), context); break;
                default: output.WriteLine("unknown job " + words[4]); return 2;
            }
            // The reply comes through a callback; wait a little longer than the transaction timeout.
            if (!sink.Replied.Wait(timeout + 5000))
            {
                output.WriteLine("no callback");
                return 1;
            }
            // Exit code 0 only when the last reply reported success; a failed reply gives 1, like
            // a missing one.
            return sink.Success ? 0 : 1;
        }

        /// <summary>The caller's IAxisWSClientProxyCallbacks: prints each callback as one line (events XML after it).</summary>
        public sealed class CallbackSink : IAxisWSClientProxyCallbacks
        {
            private readonly TextWriter m_output;
            /// <summary>
            /// The first reply sets this event, and it stays set, so later replies change only
            /// Success, which always holds the last reply's flag.
            /// </summary>
            public readonly ManualResetEventSlim Replied = new ManualResetEventSlim();
            public bool Success;

            public CallbackSink(TextWriter output) { m_output = output; }

            private void Reply(bool isSuccess, IRequestContext context, string name, string detail)
            {
                // Callbacks may run on threads other than Main's; locking the writer keeps each
                // printed line whole.
                lock (m_output)
                    m_output.WriteLine("{0} success={1} message={2} {3}", name, isSuccess, context == null ? "-" : context.MessageId.ToString(), detail);
                Success = isSuccess;
                Replied.Set();
            }

            public void OnSupportedEventsReceived(bool isSuccess, IRequestContext requestContext, string supportedEventsXml)
            {
                Reply(isSuccess, requestContext, "OnSupportedEventsReceived", Environment.NewLine + supportedEventsXml);
            }

            public void OnSupportedServicesReceived(bool isSuccess, IRequestContext requestContext, AxisWebService[] supportedServices)
            {
                Reply(isSuccess, requestContext, "OnSupportedServicesReceived", "services=" + (supportedServices == null ? "-" : string.Join(",", supportedServices)));
            }

            public void OnSupportedLightsReceived(bool isSuccess, IRequestContext requestContext, int supportedLights)
            {
                Reply(isSuccess, requestContext, "OnSupportedLightsReceived", "lights=" + supportedLights);
            }

            public void OnSetLightReceived(bool isSuccess, IRequestContext requestContext)
            {
                Reply(isSuccess, requestContext, "OnSetLightReceived", string.Empty);
            }

            /// <summary>
            /// Trace messages are printed but never set Replied, so only a real reply ends the wait
            /// in Run.
            /// </summary>
            public void OnDebugTraceReceived(string message)
            {
                lock (m_output)
                    m_output.WriteLine("OnDebugTraceReceived " + message);
            }
        }
    }
}
