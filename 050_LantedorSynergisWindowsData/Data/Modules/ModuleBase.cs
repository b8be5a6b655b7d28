// The client module framework, written from the modules that derive from it (039, 043, 054) and the classes their
// assemblies hold. It lives beside FeatureAvailabilityManager (050), which gates what it discovers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Windows.Data.Reflection;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Components;
using Lantedor.Workspace.Services;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// A client module: the entry class of a module assembly. The host creates it, then calls Initialize(workspace),
    /// which runs the module's own Initialize and discovers the classes of its assembly and of the assemblies it adds;
    /// Load registers the commands, components and services found; OnWorkspaceInitialized runs once the workspace is up.
    /// </summary>
    public abstract class ModuleBase
    {
        private readonly List<KeyValuePair<string, IList<Type>>> m_discoverableAssemblies = new List<KeyValuePair<string, IList<Type>>>();
        private readonly List<Type> m_discoveredTypes = new List<Type>();
        private bool m_isRegistered;

        public abstract string Name { get; }

        /// <summary>Gets the workspace the module was initialized with.</summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>Gets the application the module runs in.</summary>
        public ApplicationType ApplicationType { get { return Workspace == null ? ApplicationType.Undefined : Workspace.ApplicationType; } }

        /// <summary>Gets the classes discovered: those of the module's assembly and, of each assembly it adds, those of the types it names; none switched off by [Discoverable(false)] or by their features.</summary>
        public IList<Type> DiscoveredTypes { get { return m_discoveredTypes.AsReadOnly(); } }

        /// <summary>Initializes the module in the workspace and discovers its classes.</summary>
        public void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
                throw new ArgumentNullException(nameof(workspace));
            Workspace = workspace;
            Initialize();

            Assembly own = GetType().Assembly;
            Discover(own.GetTypes(), null);
            string folder = Path.GetDirectoryName(new Uri(own.CodeBase).LocalPath);
            foreach (var pair in m_discoverableAssemblies)
            {
                string file = Path.Combine(folder, pair.Key);
                if (!File.Exists(file))
                {
                    ApplicationDiagnostic.Trace(string.Format("Module {0}: discoverable assembly {1} not found", Name, file));
                    continue;
                }

                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (Exception ex)
                {
                    ApplicationDiagnostic.Trace(string.Format("Module {0}: unable to load {1}", Name, file), ex);
                    continue;
                }

                Discover(types, pair.Value);
            }

            if (workspace.IsInitialized)
                OnWorkspaceInitialized();
            else
                workspace.Initialized += OnInitialized;
        }

        /// <summary>The classes discovered that carry the attribute.</summary>
        public IEnumerable<Type> GetTypes<TAttribute>() where TAttribute : Attribute
        {
            return m_discoveredTypes.Where(t => t.IsDefined(typeof(TAttribute), false));
        }

        /// <summary>Runs before the module's classes are discovered; a module adds its discoverable assemblies here.</summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>Registers in the workspace, once, the services, components and commands discovered.</summary>
        public virtual void Load()
        {
            if (m_isRegistered || Workspace == null)
                return;
            m_isRegistered = true;

            // Services first: components and commands may ask for them.
            foreach (Type type in m_discoveredTypes.Where(t => typeof(IService).IsAssignableFrom(t)))
            {
                var service = (IService)Activator.CreateInstance(type);
                service.Initialize(Workspace);
                Workspace.Services.Register(service);
            }

            foreach (Type type in m_discoveredTypes.Where(t => typeof(IComponent).IsAssignableFrom(t)))
            {
                var component = (IComponent)Activator.CreateInstance(type);
                // Each component category is a feature too.
                if (!FeatureAvailabilityManager.Instance.IsAvailable(component.Type))
                    continue;
                component.Initialize(Workspace);
                Workspace.Components.Register(component);
            }

            foreach (Type type in m_discoveredTypes.Where(t => typeof(IWorkspaceCommand).IsAssignableFrom(t)))
            {
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IWorkspace) }, null);
                if (ctor != null)
                    Workspace.CommandManager.Register((IWorkspaceCommand)ctor.Invoke(new object[] { Workspace }));
            }
        }

        /// <summary>Runs once the workspace has loaded its modules and services.</summary>
        protected virtual void OnWorkspaceInitialized()
        {
        }

        /// <summary>Adds an assembly (a file beside the module's) whose classes of the given types are discovered too.</summary>
        protected void AddDiscoverableAssembly(string assemblyFile, IList<Type> types)
        {
            m_discoverableAssemblies.Add(new KeyValuePair<string, IList<Type>>(assemblyFile, types));
        }

        private void Discover(IEnumerable<Type> types, IList<Type> only)
        {
            foreach (Type type in types)
            {
                if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters || type.IsNested && !type.IsNestedPublic && !type.IsNestedAssembly)
                    continue;
                if (only != null && !only.Any(t => t.IsAssignableFrom(type)))
                    continue;
                var discoverable = (DiscoverableAttribute)Attribute.GetCustomAttribute(type, typeof(DiscoverableAttribute));
                if (discoverable != null && !discoverable.IsDiscoverable)
                    continue;
                if (!FeatureAvailabilityManager.Instance.IsAvailable(type))
                    continue;
                m_discoveredTypes.Add(type);
            }
        }

        private void OnInitialized(object sender, Lantedor.Workspace.InitializedEventArgs e)
        {
            Workspace.Initialized -= OnInitialized;
            OnWorkspaceInitialized();
        }
    }
}
