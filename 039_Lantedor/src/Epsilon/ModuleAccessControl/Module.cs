/*
 * Adds access control to the workspace as a module. During initialization it registers a unit
 * discovery assembly and asks it to search for IUnitEnroller types. On load it runs the report
 * initializer once per instance. After the workspace is initialized it subscribes to the
 * configuration service, which then asks it for extra configuration pages when an access control
 * unit that is not synchronised is configured. Those pages come from a UI manager that picks them
 * by the unit's extension type.
 */
using Platform.Interfaces.UI.Pages;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting.AccessControl;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Interfaces;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Services.UnitEnrollment;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Workspace;
using Lantedor.Workspace.Interfaces;

namespace Lantedor.Epsilon.ModuleAccessControl
{
    /// <summary>
    /// Access control workspace module.
    /// </summary>
    [FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class Module : ModuleBase
    {
        #region ModuleBase overrides

        /// <summary>
        /// Module name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Access control module";
            }
        }

        /// <summary>
        /// Called by ModuleBase after the module has been loaded and the Workspace has
        /// been fully initialized.
        /// </summary>
        protected override void OnWorkspaceInitialized()
        {
            base.OnWorkspaceInitialized();
            IConfigurationService cfgSvc = Workspace.Services.Get<IConfigurationService>();
            // Without a configuration service there is no subscription, so no extra unit pages are
            // ever added.
            if (cfgSvc != null)
            {
                cfgSvc.AddAdditionalConfigurationPages += OnAddAdditionalConfigurationPages;
            }
        }

        private void OnAddAdditionalConfigurationPages(object sender, AddAdditionalConfigurationPageEventArgs e)
        {
            // Only access control unit entities get past this check; every other entity type
            // leaves the page list unchanged.
            if (e.Entity.Type == EntityType.AccessControlUnit)
            {
                // The pattern is false both when the entity is not an IBOAccessControlUnit and
                // when the cast yields null. Synchronised units get no extra pages here.
                if (e.Entity as IBOAccessControlUnit is IBOAccessControlUnit unit && !unit.Synchronised)
                {
                    // Pages are looked up by the unit's extension type, the requesting workspace
                    // and the unit guid, then appended in the order they are returned.
                    foreach (IEntityConfigurationPage page in TConfigUIManager.GetUnitConfigurationPages(unit.ExtensionType, e.Workspace, unit.EntityGuid))
                    {
                        e.ConfigurationPages.Add(page);
                    }
                }
            }
        }

        /// <summary>
        /// Called by ModuleBase when the module is being loaded.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Without this guard, repeated Load calls on the same instance would run
            // ReportInitializer.Load again. The flag is never reset.
            if (!m_isAlreadyLoaded)
            {
                ReportInitializer.Load();
                m_isAlreadyLoaded = true;
            }
        }

        /// <summary>
        /// Initialize any resources of the module before it gets loaded.
        /// </summary>
        protected override void Initialize()
        {
            // Always call the base.
            base.Initialize();

            AddDiscoverableAssembly("Lantedor.AccessControl.UnitDiscovery.dll", new List<System.Type>() { typeof(IUnitEnroller) });
        }

        #endregion

        // Starts false, so only the first Load call on an instance does the one-time report setup.
        private bool m_isAlreadyLoaded;
    }
}
