/*
 * Runs one process-wide HttpListener that receives event notifications pushed over HTTP and routes
 * them to driver callbacks. Each driver registers a URL segment with AddEventHandler, which adds a
 * listening prefix on the configured port and starts listening on the first registration. Every
 * incoming request re-arms the listener and is matched to the handler whose key appears in its
 * URL; its guid query value and body go to that handler's OnInternalEvent, failures go to
 * OnInternalError, and the request is always answered with 200. The port comes from
 * EventHttpServerConfiguration.xml beside the calling assembly, or is 8008 when that file can't be
 * loaded.
 */
using System;
using System.Reflection;
using System.IO;
using System.Net;
using System.Linq;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public class EventHttpServer
    {
        private HttpListener m_httpListener;
        /// <summary>
        /// volatile, together with the double-checked lock in Instance, lets other threads see the
        /// fully built server once it is published.
        /// </summary>
        private static volatile EventHttpServer instance;
        /// <summary>
        /// The same lock also serializes handler registration and the test cleanup.
        /// </summary>
        private static readonly object syncRoot = new object();
        private readonly ThreadSafeDictionary<string, IEventCallBack> m_eventCallBackList;
        private const string GuidKey = "guid";

        private EventHttpServerConfiguration m_serverConfig;
        private const uint DefaultListeningPort = 8008;

        public static EventHttpServer Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new EventHttpServer();
                    }
                }

                return instance;
            }
        }

        private EventHttpServer()
        {
            //We can't stop the server when all callers are done, otherwise .net will join with this thread when we try to start it again and it won't work.
            //We need the callback assembly, not the common base assembly since the assembly that references the driver might not know about the its callbacks
            if (!LoadConfiguration(Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "EventHttpServerConfiguration.xml")))
            {
                //Use default port
                m_serverConfig = new EventHttpServerConfiguration();
                // The default port is used when the file is missing or fails to deserialize.
                m_serverConfig.HttpServerPort = DefaultListeningPort;
            }

            m_httpListener = new HttpListener();
            m_eventCallBackList = new ThreadSafeDictionary<string, IEventCallBack>();
        }

        private bool LoadConfiguration(string xmlFileName)
        {
            try
            {
                var fileContent = File.ReadAllText(xmlFileName);
                // Any read or deserialization failure returns false, and the constructor falls
                // back to the default port.
                m_serverConfig = (EventHttpServerConfiguration)XmlInterfaceHelpers.XMLDeSerializeObject(fileContent, typeof(EventHttpServerConfiguration));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private void OnNewConnection(IAsyncResult asyncResult)
        {
            HttpListenerContext httpListenerContext = null;
            Guid guid = Guid.Empty;
            string manufacturerKey = string.Empty;
            try
            {
                // Once the listener is stopped, a pending callback still fires; this check makes
                // it end without re-arming.
                if (m_httpListener.IsListening)
                {
                    //Continue to listen
                    m_httpListener.BeginGetContext(OnNewConnection, null);

                    //Get request
                    httpListenerContext = m_httpListener.EndGetContext(asyncResult);
                    //Extract the url
                    foreach (var key in m_eventCallBackList.Keys)
                    {
                        // Matching is by substring of the raw URL, query included. Every key is
                        // tested and the last one found wins.
                        if (httpListenerContext.Request.RawUrl.Contains(key))
                        {
                            manufacturerKey = key;
                        }
                    }

                    //Extract the guid
                    var receivedGuidString = httpListenerContext.Request.QueryString.Get(GuidKey);
                    Guid emptyGuid = Guid.Empty;
                    var receivedGuidBeginIndex = 0;
                    // The length of a Guid in its default hyphenated format, 36 characters.
                    var receivedGuidEndIndex = emptyGuid.ToString().Length;
                    // Only the first 36 characters of the guid value are kept, so trailing text is
                    // dropped. A missing or shorter value throws here and is handled as an error
                    // below.
                    var receivedGuidFixed = receivedGuidString.Substring(receivedGuidBeginIndex, receivedGuidEndIndex);

                    // The else branch is where requests whose URL contains no registered key end
                    // up.
                    if (receivedGuidFixed != null && manufacturerKey != string.Empty)
                    {
                        guid = new Guid(receivedGuidFixed);
                        //Read the request body to a string.
                        using (var eventStreamReader = new System.IO.StreamReader(httpListenerContext.Request.InputStream, true))
                        {
                            string bufferedText = "";
                            // The body is read in blocks of 10000 characters; the reader was
                            // created with encoding detection on, so a byte order mark picks the
                            // encoding.
                            char[] rBuffer = new char[10000];
                            int rReaded;
                            while ((rReaded = eventStreamReader.Read(rBuffer, 0, rBuffer.Length)) > 0)
                            {
                                bufferedText += new string(rBuffer, 0, rReaded);
                            }

                            // The callback receives the guid, the body text and the raw request,
                            // on the listener's completion thread.
                            m_eventCallBackList[manufacturerKey].OnInternalEvent(guid, bufferedText, httpListenerContext.Request);
                        }
                    }
                    else
                    {
                        var rp = new ResponseParams();
                        rp.StatusCode = StatusCode.UnknownError;
                        rp.StatusDetails = "No Guid was present in the get parameters.";
                        CallErrorHandlers(manufacturerKey,guid,rp);

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised before a request context was obtained, such as EndGetContext
                // failing after Stop, are dropped.
                if (httpListenerContext != null)
                {
                    var rp = new ResponseParams();
                    rp.StatusCode = StatusCode.UnknownError;
                    rp.StatusDetails = ex.Message;
                    CallErrorHandlers(manufacturerKey, guid, rp);

                }
            }
            finally
            {
                if (httpListenerContext != null)
                {
                    // The sender always gets 200, even when handling failed, and closing the
                    // response ends the exchange.
                    httpListenerContext.Response.StatusCode = 200;
                    httpListenerContext.Response.Close();
                }
            }
        }

        /// <summary>
        /// Sends the error to the handler registered for the manufacturer key,
        /// or to the first registered handler otherwise
        /// </summary>
        private void CallErrorHandlers(String manufacturerKey, Guid guid, ResponseParams rp)
        {
            // With no matching key, the error goes to whichever handler Values yields first; on
            // that path guid is still Guid.Empty.
            if(manufacturerKey != string.Empty && m_eventCallBackList.ContainsKey(manufacturerKey))
            {
                m_eventCallBackList[manufacturerKey].OnInternalError(guid,rp);
            }
            //Notify the first driver
            else
            {                
                m_eventCallBackList.Values.First().OnInternalError(guid,rp);                
            }
        }

        /// <summary>
        /// Clears the httplistener singleton. Use only with the unit tests
        /// </summary>
        public void CleanUpServerForTests()
        {
            // After this, the next access to Instance builds a new server and rereads the
            // configuration.
            lock (syncRoot)
            {
                m_httpListener.Stop();
                m_httpListener.Close();
                m_eventCallBackList.Clear();
                m_serverConfig = null;
                m_httpListener = null;
                instance = null;
            }
        }

        /// <summary>
        /// This is the public entry point to add an event handler. To suscribe you in the system, you have to :
        /// 1. Create a unit object
        /// 2. Bind it with BindEventHandler
        /// 3. Suscribe to the server using this method
        /// </summary>
        /// <param name="manufacturerSpecificUrlIdentifier">Identifier added to the listening url for the manufacturer</param>
        public void AddEventHandler(string manufacturerSpecificUrlIdentifier, IEventCallBack eventCallBackC)
        {
            //Prevent double locking and checking if it's really required
            if (m_eventCallBackList.ContainsKey(manufacturerSpecificUrlIdentifier))
                return;

            // The unlocked check is repeated under the lock so two threads adding the same key
            // register it once.
            lock (syncRoot)
            {
                //Prevent double locking and checking if it's really required
                if (m_eventCallBackList.ContainsKey(manufacturerSpecificUrlIdentifier))
                    return;

                // The key stays registered even if adding the prefix or starting fails.
                m_eventCallBackList.Add(manufacturerSpecificUrlIdentifier, eventCallBackC);

                try
                {
                    m_httpListener.Prefixes.Add("http://*:" + m_serverConfig.HttpServerPort + "/" + manufacturerSpecificUrlIdentifier + "/");

                    //Start listening at the specified port
                    if (!m_httpListener.IsListening)
                    {
                        // Start and the first BeginGetContext happen only once; later keys just
                        // add prefixes to the running listener.
                        m_httpListener.Start();
                        m_httpListener.BeginGetContext(OnNewConnection, null);
                    }                    
                }
                catch (HttpListenerException e)
                {                    
                    ResponseParams rp = new ResponseParams();
                    rp.StatusCode = StatusCode.UnknownError;
                    rp.StatusDetails = e.Message;
                    // Startup failures are reported to the registering callback with Guid.Empty.
                    eventCallBackC.OnInternalError(Guid.Empty,rp);
                }
            }
        }

        public uint GetPort()
        {
            // Returns the configured port, or 8008 when the default configuration is in use.
            return m_serverConfig.HttpServerPort;
        }
    }
}
