// The client application's part in loading its modules: find each module assembly's Module class, gate it by its
// features, create it, and take it through Initialize and Load; the workspace then tells them it is up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace ClientHost
{
    public static class ModuleLoader
    {
        /// <summary>
        /// Loads the modules of the assemblies into the workspace and completes its initialization. A module whose
        /// [FeatureAvailability] the licence does not grant is left out, and so is an assembly without a Module.
        /// </summary>
        public static List<ModuleBase> Load(ClientWorkspace workspace, IEnumerable<Assembly> assemblies, TextWriter log)
        {
            var modules = new List<ModuleBase>();
            foreach (Assembly assembly in assemblies)
            {
                Type type = assembly.GetTypes().FirstOrDefault(t => t.Name == "Module" && typeof(ModuleBase).IsAssignableFrom(t) && !t.IsAbstract);
                if (type == null)
                {
                    log.WriteLine("{0}: no module", assembly.GetName().Name);
                    continue;
                }

                if (!FeatureAvailabilityManager.Instance.IsAvailable(type))
                {
                    log.WriteLine("{0}: not available (feature)", type.FullName);
                    continue;
                }

                var module = (ModuleBase)Activator.CreateInstance(type);
                module.Initialize(workspace);
                workspace.AddOptions(module.DiscoveredTypes);
                workspace.AddSharedComponents(module.GetTypes<Lantedor.Workspace.SharedComponents.SharedComponentAttribute>());
                module.Load();
                workspace.Get<UnitEnrollmentService>()?.AddEnrollers(module.DiscoveredTypes);
                modules.Add(module);
                log.WriteLine("{0}: {1} loaded, {2} classes discovered", module.Name, type.FullName, module.DiscoveredTypes.Count);
            }

            workspace.CompleteInitialization();
            return modules;
        }
    }
}
