/*
 * Discovers the event topics a device supports and turns them into a tree of applications and
 * events. BeginAsyncRequest asks the entry service for its service list. OnGetServicesCompleted
 * picks the service whose namespace matches the event constant and starts GetEventInstances at
 * that service's address. OnGetEventInstancesCompleted keeps only the top-level elements whose
 * names were given to the constructor and makes an Application from each of their children through
 * GetEventTopics. Nested elements marked wstop:topic="true" become Events through the two
 * GetRecursiveTopic overloads, with IsStateful and GetDataInstances reading each event's item
 * descriptions; errors go to m_exception and OnAsyncRequestCompleted signals the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using DorneRa.CameraApplicationPlatform;
using DorneRa.WebServices.Generated.EntryService;
using DorneRa.WebServices.Generated.EventService;

namespace DorneRa.WebServices.AsyncRequests
{
    internal class AsyncGetSupportedEvents : AbstractAsyncRequest
    {
        /// <summary>
        /// Identifies the event service in the entry service's list; OnGetServicesCompleted needs
        /// an exact match.
        /// </summary>
        private const string AxisEventTargetNamespace = "http://www.axis.com/vapix/ws/event1";
        /// <summary>
        /// Top-level element names to keep from the event instances response; List.Contains
        /// compares them by exact, case-sensitive string equality.
        /// </summary>
        private readonly List<string> m_eventNamespace;
        /// <summary>
        /// Replaced by a new object on each event instances response, so Result reflects only the
        /// latest parse.
        /// </summary>
        private AxisApplicationEventsXml m_applicationEvents;
        /// <summary>
        /// Both bindings are created by the request steps and disposed in Dispose only if they
        /// exist.
        /// </summary>
        private EntryBinding m_entryBinding;
        private EventBinding m_eventBinding;

        public AsyncGetSupportedEvents(IRequestContext requestContext, string[] eventNameSpaces) : base(requestContext)
        {
            // Copies the caller's array into a list; a null array makes the List constructor
            // throw.
            m_eventNamespace = new List<string>(eventNameSpaces);
            // Gives Result a non-null object before any response arrives.
            m_applicationEvents = new AxisApplicationEventsXml();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_entryBinding != null)
                {
                    m_entryBinding.Dispose();
                }

                if (m_eventBinding != null)
                {
                    m_eventBinding.Dispose();
                }

                // Disposing also signals completion, so anyone waiting on the request is released.
                OnAsyncRequestCompleted();
            }
        }

        public override void BeginAsyncRequest()
        {
            // Starts only the first call; the rest of the chain runs from the completion handlers.
            GetServices();
        }

        private void GetEventTopics(XmlElement child, Application app, string eventNamespace)
        {
            // GetNamedItem matches the qualified name, so NiceName is found only when the
            // attribute carries the aev prefix.
            XmlNode niceName = child.Attributes.GetNamedItem("aev:NiceName");
            // Drops any namespace prefix: "a:App" gives "App"; a name without ':' stays whole
            // because LastIndexOf returns -1.
            app.Name = !string.IsNullOrEmpty(child.Name) ? child.Name.Substring(child.Name.LastIndexOf(':') + 1) : string.Empty;
            app.NiceName = !string.IsNullOrEmpty(niceName?.Value) ? niceName.Value : app.Name;
            app.Events = new List<Event>();

            // The topic path is the event namespace, '/', then the full element name, so "ns" and
            // "a:App" give "ns/a:App"; unlike Name, it keeps the prefix.
            StringBuilder eventTopicStrBuilder = new StringBuilder();
            eventTopicStrBuilder.Append(eventNamespace);
            eventTopicStrBuilder.Append("/");
            eventTopicStrBuilder.Append(child.Name);

            app.Namespace = eventTopicStrBuilder.ToString();

            // Each child gets its own copy of the path, so appends made in one subtree never reach
            // its siblings.
            foreach (XmlElement item in child.ChildNodes)
            {
                GetRecursiveTopic(item, new StringBuilder(eventTopicStrBuilder.ToString()), app);
            }
        }

        private void GetRecursiveTopic(XmlElement child, StringBuilder eventTopicStrBuilder, Application app)
        {
            // Only elements marked wstop:topic="true" (case-sensitive) extend the path; others and
            // everything beneath them are skipped.
            XmlAttribute topicAttribute = child.GetAttributeNode("wstop:topic");

            if (topicAttribute != null && topicAttribute.Value == "true")
            {
                // The caller handed over a copy, so this append changes only this branch:
                // "ns/a:App" becomes "ns/a:App/a:Motion".
                eventTopicStrBuilder.Append("/");
                eventTopicStrBuilder.Append(child.Name);

                // Each element child of a topic becomes one Event whose name, nice name and path
                // come from the topic element, while its state and data come from the child.
                foreach (XmlElement oneChildNode in child.ChildNodes)
                {
                    Event oneEvent = new Event();
                    XmlNode niceName = child.Attributes.GetNamedItem("aev:NiceName");
                    oneEvent.Name = !string.IsNullOrEmpty(child.Name) ? child.Name.Substring(child.Name.LastIndexOf(':') + 1) : string.Empty;
                    oneEvent.NiceName = !string.IsNullOrEmpty(niceName?.Value) ? niceName.Value : oneEvent.Name;
                    oneEvent.Namespace = eventTopicStrBuilder.ToString();
                    oneEvent.IsEnabled = true;
                    // IsStateful and GetDataInstances look two levels below the child, at the item
                    // descriptions.
                    oneEvent.IsStateful = IsStateful(oneChildNode, out var stateNameOut);
                    oneEvent.StateName = stateNameOut;
                    oneEvent.DataInstances = GetDataInstances(oneChildNode);
                    oneEvent.Events = new List<Event>();

                    // A fresh copy, so the recursive call's append stays inside this event's
                    // subtree.
                    StringBuilder newEventTopicStrBuilder = new StringBuilder(eventTopicStrBuilder.ToString());

                    // Deeper topics are attached to oneEvent.Events, not to the application.
                    GetRecursiveTopic(oneChildNode, newEventTopicStrBuilder, oneEvent);
                    app.Events.Add(oneEvent);
                }
            }
        }

        /// <summary>
        /// Same walk as the Application overload, but results are added to the parent event's
        /// Events list.
        /// </summary>
        private void GetRecursiveTopic(XmlElement child, StringBuilder eventTopicStrBuilder, Event parentEvent)
        {
            XmlAttribute topicAttribute = child.GetAttributeNode("wstop:topic");

            if (topicAttribute != null && topicAttribute.Value.Equals("true"))
            {
                eventTopicStrBuilder.Append("/");
                eventTopicStrBuilder.Append(child.Name);

                foreach (XmlElement oneChildNode in child.ChildNodes)
                {
                    Event oneEvent = new Event();
                    XmlNode niceName = child.Attributes.GetNamedItem("aev:NiceName");
                    // When NiceName is missing, the fallback is the full element name with its
                    // prefix kept.
                    oneEvent.NiceName = !string.IsNullOrEmpty(niceName?.Value) ? niceName.Value : child.Name;
                    oneEvent.Namespace = eventTopicStrBuilder.ToString();
                    oneEvent.IsEnabled = true;
                    oneEvent.IsStateful = IsStateful(oneChildNode, out var stateNameOut);
                    oneEvent.StateName = stateNameOut;
                    oneEvent.DataInstances = GetDataInstances(oneChildNode);
                    oneEvent.Events = new List<Event>();

                    StringBuilder newEventTopicStrBuilder = new StringBuilder(eventTopicStrBuilder.ToString());

                    GetRecursiveTopic(oneChildNode, newEventTopicStrBuilder, oneEvent);
                    parentEvent.Events.Add(oneEvent);
                }
            }
        }

        /// <summary>
        /// Scans each child of the node and each of its children for an item that carries
        /// isPropertyState, Type and Name. A match needs isPropertyState to parse as true
        /// (bool.TryParse ignores case, so "True" counts) and Type to be exactly "xsd:boolean". For
        /// example, isPropertyState="true" Type="xsd:boolean" Name="active" returns true with state
        /// name "active".
        /// </summary>
        private static bool IsStateful(XmlNode topicXmlElement, out string stateNameOut)
        {
            bool stateful = false;
            // A null node or one with no matching item leaves the state name empty.
            stateNameOut = "";
            XmlNodeList sourceChildren = topicXmlElement?.ChildNodes;

            if (sourceChildren != null)
            {
                foreach (object sourceChild in sourceChildren)
                {
                    XmlNodeList simpleItemDescrChildren = (sourceChild as XmlNode)?.ChildNodes;

                    if (simpleItemDescrChildren != null)
                    {
                        foreach (XmlNode simpleItemNode in simpleItemDescrChildren)
                        {
                            XmlNode isPropertyState = simpleItemNode?.Attributes?.GetNamedItem("isPropertyState");
                            XmlNode type = simpleItemNode?.Attributes?.GetNamedItem("Type");
                            XmlNode name = simpleItemNode?.Attributes?.GetNamedItem("Name");

                            if (isPropertyState != null && type != null && name != null)
                            {
                                stateful = !string.IsNullOrEmpty(isPropertyState.Value) &&
                                           bool.TryParse(isPropertyState.Value, out var isStateful) && isStateful &&
                                           !string.IsNullOrEmpty(type.Value) && type.Value.Equals("xsd:boolean");

                                if (stateful)
                                {
                                    stateNameOut = name.Value;
                                    // Leaves the loop over the current child's items once a match
                                    // is found.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return stateful;
        }

        /// <summary>
        /// Collects Name/Type pairs from the item descriptions two levels below the node.
        /// </summary>
        private static List<DataInstance> GetDataInstances(XmlNode topicXmlElement)
        {
            List<DataInstance> dataInstanceList = new List<DataInstance>();

            XmlNodeList sourceChildren = topicXmlElement?.ChildNodes;

            if (sourceChildren != null)
            {
                foreach (object sourceChild in sourceChildren)
                {
                    // Each pass assigns a new list, so the returned list comes from the last child
                    // visited. Items named "dummy", items missing either attribute and Type values
                    // shorter than four characters are dropped. The first four characters are cut,
                    // so "xsd:int" becomes "int".
                    dataInstanceList = ((sourceChild as XmlNode)?.ChildNodes?.Cast<XmlNode>()
                        .Select(simpleItemNode => new
                        {
                            simpleItemNode,
                            name = simpleItemNode?.Attributes?.GetNamedItem("Name")
                                ?.Value
                        })
                        .Select(e => new
                        {
                            e,
                            type = e.simpleItemNode?.Attributes?.GetNamedItem("Type")
                                ?.Value is string t && t.Length >= 4 ? t.Remove(0, 4) : null //Remove "xsd:" in Type
                        })
                        .Where(e => e.e.name != null && e.type != null && !e.e.name.Equals("dummy"))
                        //These data instances don't provide any value
                        .Select(e => new DataInstance {Name = e.e.name, Type = e.type})).ToList();
                }
            }

            // Empty when the node is null or has no children.
            return dataInstanceList;
        }

        /// <summary>
        /// First step: asks the entry service at m_url for its services. If setting up or starting
        /// the call throws, the handler is detached and completion is signalled at once.
        /// </summary>
        private void GetServices()
        {
            m_entryBinding = new EntryBinding();

            try
            {
                m_entryBinding.Credentials = m_credentials;
                m_entryBinding.Url = m_url;
                m_entryBinding.GetServicesCompleted += OnGetServicesCompleted;
                m_entryBinding.GetServicesAsync(false, RequestContext.UnitGuid);
            }
            catch (Exception e)
            {
                m_entryBinding.GetServicesCompleted -= OnGetServicesCompleted;

                m_exception = e;
                OnAsyncRequestCompleted();
            }
        }

        /// <summary>
        /// Second step: queries the event service at the XAddr advertised in the service list,
        /// using the same credentials; failures are handled as in GetServices.
        /// </summary>
        private void GetEventInstances(Service entryService)
        {
            m_eventBinding = new EventBinding();

            try
            {
                m_eventBinding.Credentials = m_credentials;
                m_eventBinding.Url = entryService.XAddr;
                m_eventBinding.GetEventInstancesCompleted += OnGetEventInstancesCompleted;
                m_eventBinding.GetEventInstancesAsync(RequestContext.UnitGuid);
            }
            catch (Exception e)
            {
                m_eventBinding.GetEventInstancesCompleted -= OnGetEventInstancesCompleted;

                m_exception = e;
                OnAsyncRequestCompleted();
            }
        }

        private void OnGetEventInstancesCompleted(object sender, GetEventInstancesCompletedEventArgs args)
        {
            try
            {
                // Keeps only top-level elements whose qualified name is in the constructor's list;
                // the rest of the response is ignored.
                IEnumerable<XmlElement> elementsToProcess = args.Result.Any.Where(x => m_eventNamespace.Contains(x.Name));

                // Starts a new tree, so a repeated response doesn't append to an earlier one.
                m_applicationEvents = new AxisApplicationEventsXml();
                m_applicationEvents.Applications = new List<Application>();

                foreach (XmlElement eventXmlElement in elementsToProcess)
                {
                    if (eventXmlElement != null)
                    {
                        // Each child of a kept element becomes one enabled Application, and the
                        // kept element's name is the root of its topic path.
                        foreach (XmlElement topicXmlElement in eventXmlElement.ChildNodes)
                        {
                            Application oneApp = new Application();
                            oneApp.IsEnabled = true;

                            GetEventTopics(topicXmlElement, oneApp, eventXmlElement.Name);
                            m_applicationEvents.Applications.Add(oneApp);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Applications parsed before the failure stay in Result.
                m_exception = e;
            }
            finally
            {
                ((EventBinding) sender).GetEventInstancesCompleted -= OnGetEventInstancesCompleted;
                // Because detaching and signalling happen in finally, completion fires whether
                // parsing succeeded or failed.
                OnAsyncRequestCompleted();
            }
        }

        private void OnGetServicesCompleted(object sender, GetServicesCompletedEventArgs args)
        {
            try
            {
                // Reading the result inside the try sends any error raised here to m_exception.
                Service[] services = args.Result;

                Service evtEntry = null;

                if (services != null)
                {
                    // The first service whose namespace equals the event constant is used; any
                    // others are ignored.
                    evtEntry = services.Where(x => x.Namespace == AxisEventTargetNamespace).FirstOrDefault();
                }

                // When no event service is listed, no second call is started.
                if (evtEntry != null)
                {
                    GetEventInstances(evtEntry);
                }
            }
            catch (Exception e)
            {
                // Completion is signalled here only on failure; on success it comes from the event
                // instances step.
                m_exception = e;
                OnAsyncRequestCompleted();
            }
            finally
            {
                ((EntryBinding) sender).GetServicesCompleted -= OnGetServicesCompleted;
            }
        }

        /// <summary>
        /// Read after completion; holds the tree from the last parse, which may be partial if
        /// parsing failed.
        /// </summary>
        public AxisApplicationEventsXml Result => m_applicationEvents;
    }
}
