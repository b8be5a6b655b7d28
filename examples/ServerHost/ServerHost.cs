using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using Lantedor.Directory.StandIn;
using Lantedor.RoleManagement;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace ServerHost
{
    /// <summary>
    /// Does the platform's server process's part: serves the servers of the Directory file on one
    /// service portal, finds the role class of an assembly by its [RoleServiceProperty], publishes
    /// it in its service domain, connects it to the Directory stand-in and calls OnRoleLoaded; then
    /// runs typed commands. Services (agents) run in this process and are reached by their URI.
    /// Every reply, event and health message goes to the output writer.
    /// </summary>
    public class ServerHost : IDisposable
    {
        private readonly TextWriter m_output;
        private readonly List<Assembly> m_assemblies = new List<Assembly>();
        private readonly List<DirectoryProxy> m_connections = new List<DirectoryProxy>();
        private readonly PtzArbitration m_ptz;

        public ServerHost(string roleAssemblyPath, string directoryPath, TextWriter output)
        {
            m_output = output;
            Directory = DirectoryServer.Load(directoryPath);
            // Services that open their own Directory connection (an agent's proxy) reach this one,
            // at the end point the process says it is connected to.
            Directory.Serve(DirectoryEndpoint);
            GlobalStorage.Instance.SetValue(KnownStorageKeys.ConnectedDirectoryEndpoint, DirectoryEndpoint);
            DatastoreProxyFactory.CreateProxy = () => new DirectoryProxy();
            Directory.RoutableSent += (sender, e) => Print("Routable", Describe(e.Routable), "from " + (e.Sender == null ? "the Directory" : e.Sender.LoggedOnServer.ToString("B")));
            Directory.ReportQueryRouted += OnReportQueryRouted;
            Portal = new ServicePortal();
            var servers = Directory.FindAll(EntityType.Server);
            if (servers.Count == 0)
                throw new InvalidDataException("The Directory file lists no server.");
            // Each server trusts its Directory's certificate (the signer of its users' web tokens).
            foreach (var server in servers)
            {
                var serverHost = Portal.AddHost(server.EntityGuid);
                if (Directory.Certificate != null)
                    serverHost.TrustManager.TrustedCertificates.Add(new X509Certificate2(Directory.Certificate.RawData));
            }
            Host = Portal.AddHost(servers[0].EntityGuid);
            Print("Server", servers[0].Name, Host.HostUri);
            Proxy = Connect();
            Proxy.EntityInvalidated += (sender, e) => Print("EntityInvalidated", string.Join(", ", e.Updates.Select(u => u.EntityType + " " + u.EntityGuid.ToString("B") + " " + u.ValidFlag)));
            Proxy.EntityRemoved += (sender, e) => Print("EntityRemoved", string.Join(", ", e.Updates.Select(u => u.EntityType + " " + u.EntityGuid.ToString("B"))));
            Domain = Host.GetOrCreateServiceDomain(new ServiceDomainCreationInfo(AssemblySet.DefaultId, "ServerHost", LoadingStrategyType.Dynamic, null));
            m_assemblies.Add(typeof(Routable).Assembly);
            m_ptz = new PtzArbitration(this);
            if (roleAssemblyPath != null)
            {
                var assembly = Assembly.LoadFrom(Path.GetFullPath(roleAssemblyPath));
                m_assemblies.Insert(0, assembly);
                LoadRole(assembly);
            }
        }

        /// <summary>The end point of the Directory this server process is connected to.</summary>
        public const string DirectoryEndpoint = "127.0.0.1";

        public DirectoryServer Directory { get; private set; }
        public ServicePortal Portal { get; private set; }
        public ServiceHost Host { get; private set; }

        /// <summary>The host's own Directory connection.</summary>
        public DirectoryProxy Proxy { get; private set; }

        /// <summary>The domain of the services the host creates itself.</summary>
        public ServiceDomain Domain { get; private set; }

        public RoleService Role { get; private set; }

        /// <summary>Raised with the name and the values of every line printed.</summary>
        public event Action<string, object[]> Received;

        /// <summary>A Directory connection logged on for this server, as every role and service of the process gets.</summary>
        public DirectoryProxy Connect()
        {
            var proxy = Directory.Connect(ApplicationType.Undefined);
            proxy.LogonAsServer(Host.ServerGuid);
            lock (m_connections)
                m_connections.Add(proxy);
            return proxy;
        }

        /// <summary>
        /// The assembly's types that load here: a role's config-tool pages (WPF, which Mono does not
        /// have) are left out.
        /// </summary>
        /// <summary>A concrete type deriving from the base; false for a type that does not load here (a WPF field).</summary>
        private static bool Derives(Type type, Type baseType)
        {
            try
            {
                return baseType.IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        private void LoadRole(Assembly assembly)
        {
            var roleType = LoadableTypes(assembly).FirstOrDefault(t => typeof(RoleService).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<RoleServicePropertyAttribute>() != null);
            if (roleType == null)
            {
                Print("Role", "(none in " + assembly.GetName().Name + ")");
                return;
            }
            var serviceProperty = roleType.GetCustomAttribute<RoleServicePropertyAttribute>();
            var roleProperty = roleType.GetCustomAttribute<RolePropertyAttribute>();
            string type;
            var entity = Directory.FindAll(EntityType.Role).FirstOrDefault(r => roleProperty == null || (r.Attributes.TryGetValue("Type", out type) && new Guid(type) == roleProperty.RoleType));
            if (entity == null)
                throw new InvalidDataException("The Directory file holds no role of type " + (roleProperty == null ? roleType.Name : roleProperty.RoleType.ToString("B")) + ".");
            var domain = Host.GetOrCreateServiceDomain(new ServiceDomainCreationInfo(AssemblySet.DefaultId, serviceProperty.Name, serviceProperty.LoadingStrategy, serviceProperty.ProcessName));
            var serviceId = entity.EntityGuid.ToString();
            domain.CreateServiceIfNotExist(roleType, serviceId);
            Role = domain.GetService<RoleService>(serviceId);
            Role.HealthChanged += (sender, e) => Print("Health", e.Context, e.Item == null ? "(cleared)" : e.Item.ToString());
            Print("Role", roleType.FullName, entity.Name, Role.ServiceUri);
            Role.LoadRole(entity.EntityGuid, Connect());
        }

        /// <summary>
        /// One command line: a verb and its words ("double quotes" keep spaces in one word).
        /// Returns false on 'quit'.
        /// </summary>
        public bool Execute(string line)
        {
            var words = Regex.Matches(line, "(?:[^\\s\"]+|\"[^\"]*\")+").Cast<Match>().Select(m => m.Value.Replace("\"", string.Empty)).ToArray();
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            var verb = words[0].ToLowerInvariant();
            var args = words.Skip(1).ToArray();
            try
            {
                switch (verb)
                {
                    case "commands":
                        foreach (var target in CommandTargets())
                            foreach (var method in UserCommands.Of(target.GetType()))
                                Print("Command", method.Name, string.Join(" ", method.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name)));
                        break;
                    case "service":
                        CreateService(args[0], args[1], args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null);
                        break;
                    case "call":
                        // What another part of the platform does through the portal: a public
                        // method of the service at the URI, with typed arguments.
                        var service = Portal.CreateServiceProxy<object>(args[0]);
                        var operations = service.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                            .Where(m => m.Name.Equals(args[1], StringComparison.OrdinalIgnoreCase)).ToList();
                        var operation = operations.FirstOrDefault(m => m.GetParameters().Length == args.Length - 2);
                        object answer;
                        if (operation != null)
                        {
                            answer = UserCommands.Call(service, operation, args.Skip(2).ToList(), ResolveEntity);
                        }
                        else
                        {
                            // One object argument (a command), built by its constructor from the words.
                            operation = operations.FirstOrDefault(m => m.GetParameters().Length == 1)
                                ?? throw new MissingMethodException(service.GetType().Name, args[1]);
                            var argumentType = operation.GetParameters()[0].ParameterType;
                            var constructor = argumentType.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == args.Length - 2)
                                ?? throw new MissingMethodException(argumentType.Name, ".ctor");
                            var argument = constructor.Invoke(constructor.GetParameters().Select((p, i) => UserCommands.Convert(args[i + 2], p.ParameterType, ResolveEntity)).ToArray());
                            answer = operation.Invoke(service, new[] { argument });
                        }
                        Print(operation.Name, answer == null ? "(done)" : answer is System.Collections.IEnumerable && !(answer is string)
                            ? string.Join(" ", ((System.Collections.IEnumerable)answer).Cast<object>()) : answer);
                        break;
                    case "assembly":
                        // The services of a stand-in (a host's service that is not here) become typeable.
                        m_assemblies.Add(Assembly.LoadFrom(Path.GetFullPath(args[0])));
                        Print("Assembly", m_assemblies[m_assemblies.Count - 1].GetName().Name);
                        break;
                    case "action":
                        var routable = (Routable)Build(args[0], typeof(Routable), args.Skip(1));
                        Proxy.SendRoutable(routable);
                        break;
                    case "query":
                        var query = (IReportQuery)Build(args[0], typeof(IReportQuery), args.Skip(1));
                        Print("Query", Directory.RouteReportQuery(Role == null ? Guid.Empty : Role.RoleEntityGuid, Proxy.LoggedOnServer, query), Describe(query));
                        break;
                    case "diagnose":
                        Diagnose(args);
                        break;
                    case "ptzagent":
                    case "ptz":
                        m_ptz.Execute(verb, args);
                        break;
                    case "webtoken":
                        Print("WebToken", Directory.IssueWebToken(args[0], args.Length > 1 ? args[1] : string.Empty) ?? "(refused)");
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[0], CultureInfo.InvariantCulture)));
                        break;
                    case "quit":
                        return false;
                    default:
                        var command = UserCommands.Find(CommandTargets(), verb);
                        if (command == null)
                        {
                            Print("Unknown command", line);
                            break;
                        }
                        var result = UserCommands.Call(command.Item1, command.Item2, args, ResolveEntity);
                        // A debug method writes its answer to the debug output of the call.
                        var output = Lantedor.Diagnostics.Logging.DebugMethodContext.TakeOutput().TrimEnd();
                        Print(command.Item2.Name, result == null ? (output.Length > 0 ? output : "(done)") : result);
                        break;
                }
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                Print("Error", verb, ex.GetType().Name + ": " + ex.Message);
            }
            return true;
        }

        /// <summary>The role, then the services of every domain, whose [UserCommand] methods can be typed.</summary>
        private IEnumerable<object> CommandTargets()
        {
            var targets = new List<object>();
            if (Role != null) targets.Add(Role);
            foreach (var domain in Host.ServiceDomains)
                targets.AddRange(domain.Services.Select(s => domain.GetService<object>(s.ServiceId)).Where(s => s != null && s != Role));
            return targets;
        }

        /// <summary>An entity of the Directory file by name, for the Guid arguments typed.</summary>
        public Guid? ResolveEntity(string name)
        {
            var entity = Directory.FindByName(name);
            return entity == null ? (Guid?)null : entity.EntityGuid;
        }

        /// <summary>
        /// Creates a service of a loaded type in the host's domain, once per id, giving its
        /// constructor the Directory connection and the portal where it asks for them.
        /// </summary>
        /// <summary>
        /// Creates the service in the host's own domain, or in the named domain of a server (the
        /// first one when none is named), as the program that owns that domain would.
        /// </summary>
        private void CreateService(string typeName, string serviceId, string domainId, string server)
        {
            var type = FindType(typeName, typeof(LantedorService));
            var constructor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(c => c.GetParameters().All(p => p.ParameterType == typeof(IDatastoreProxy) || p.ParameterType == typeof(ServicePortal)))
                .OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new MissingMethodException(type.Name + " has no constructor the host can call.");
            var arguments = constructor.GetParameters().Select(p => p.ParameterType == typeof(ServicePortal) ? (object)Portal : Connect()).ToArray();
            var domain = Domain;
            if (domainId != null)
            {
                var host = server == null ? Host : Portal.AddHost((Guid)UserCommands.Convert(server, typeof(Guid), ResolveEntity));
                domain = host.GetOrCreateServiceDomain(new ServiceDomainCreationInfo(AssemblySet.DefaultId, domainId, LoadingStrategyType.Dynamic, null));
            }
            var created = domain.CreateServiceIfNotExist(type, serviceId, arguments);
            Print("Service", serviceId, domain.Uri + serviceId, created ? "created" : "already there");
        }

        private void Diagnose(string[] args)
        {
            if (Role == null)
                throw new InvalidOperationException("No role is loaded.");
            var completion = new RequestCompletion<DiagnosticResponse>();
            if (args.Length > 0)
                Role.Diagnose((Guid)UserCommands.Convert(args[0], typeof(Guid), ResolveEntity), completion);
            else
                Role.Diagnose(completion);
            var response = completion.Wait(TimeSpan.FromSeconds(30));
            foreach (var item in response.LogItems)
                Print("Diagnostic", item.ToString());
            Print("Diagnose", response.LogItems.Count + " item(s)");
        }

        private void OnReportQueryRouted(object sender, ReportQueryRoutedEventArgs e)
        {
            if (Role != null && e.Role == Role.RoleEntityGuid)
                Role.ProcessQuery(e.UniqueId, e.QuerySource, e.Query);
        }

        /// <summary>An object of a loaded type deriving from the base, its properties set from Name=Value words.</summary>
        /// <remarks>
        /// An action type's name (ActionType) that no routable class bears gives the platform's
        /// action of that type, as the action builder makes it; a value of a class type is a new
        /// object of the type named.
        /// </remarks>
        private object Build(string typeName, Type baseType, IEnumerable<string> pairs)
        {
            ActionType actionType;
            object instance;
            try
            {
                instance = Activator.CreateInstance(FindType(typeName, baseType));
            }
            catch (TypeLoadException) when (baseType == typeof(Routable) && Enum.TryParse(typeName, out actionType))
            {
                instance = Lantedor.Synergis.Routables.Actions.ActionBuilder.Build(actionType);
            }
            foreach (var pair in pairs.Select(p => p.Split(new[] { '=' }, 2)))
            {
                var property = instance.GetType().GetProperty(pair[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite)
                    throw new ArgumentException(instance.GetType().Name + " has no property " + pair[0] + ".");
                var word = pair.Length > 1 ? pair[1] : string.Empty;
                property.SetValue(instance, property.PropertyType.IsClass && property.PropertyType != typeof(string)
                    ? Build(word, property.PropertyType, new string[0])
                    : UserCommands.Convert(word, property.PropertyType, ResolveEntity));
            }
            return instance;
        }

        private Type FindType(string name, Type baseType)
        {
            var type = m_assemblies.SelectMany(LoadableTypes)
                .FirstOrDefault(t => (t.FullName == name || t.Name == name) && Derives(t, baseType));
            if (type == null)
                throw new TypeLoadException("No " + baseType.Name + " type is named " + name + ".");
            return type;
        }

        /// <summary>A routable or query as its type name and its public values.</summary>
        public static string Describe(object value)
        {
            var properties = value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string) || p.PropertyType == typeof(Guid) || p.PropertyType == typeof(DateTime)))
                .Select(p => p.Name + "=" + Convert.ToString(p.GetValue(value), CultureInfo.InvariantCulture));
            return value.GetType().Name + " " + string.Join(" ", properties);
        }

        internal void Print(string name, params object[] values)
        {
            lock (m_output)
                m_output.WriteLine(name + ": " + string.Join(" ", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
            Received?.Invoke(name, values);
        }

        /// <summary>'quit': disposes the role, then every service domain, then the Directory connections.</summary>
        public void Dispose()
        {
            m_ptz.Dispose();
            if (Role != null)
            {
                Role.Dispose();
                Print("Role", "disposed");
            }
            foreach (var domain in Host.ServiceDomains)
                Host.DestroyServiceDomain(domain.ServiceDomainId);
            lock (m_connections)
                foreach (var connection in m_connections)
                    connection.Dispose();
        }
    }
}
