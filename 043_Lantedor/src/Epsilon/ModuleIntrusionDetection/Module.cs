using Lantedor.IntrusionDetection.DataModel;
using Lantedor.IntrusionDetection.Ddk.AccessControl;
using Lantedor.IntrusionDetection.Module.Services;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Reporting.AccessControl;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Common.Enumerations;


namespace Lantedor.Epsilon.ModuleIntrusionDetection
{

    /// <summary>
    /// Represents the module used in the domain to manage intrusion detection security.
    /// </summary>
    [FeatureAvailability(new[] { "9fa21823-d7a7-4926-960c-1e43dce203cb" })]
    public sealed class Module : ModuleBase
    {
        #region Members

        // Guards against Load running more than once, which would re-initialize the entity manager
        // and register a second dialog service.
        private bool m_isAlreadyLoaded;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <value>The name.</value>
        public override string Name => "Intrusion detection module";

        #endregion

        #region Methods

        /// <summary>
        /// Loads the module.
        /// </summary>
        public override void Load()
        {
            // Runs on every call, including repeated loads. Only the steps below are guarded.
            base.Load();

            // NOTE: Must be loaded before "IntrusionDetectionDdkLoader", to make sure the entity manager is loaded in memory.
            if (!m_isAlreadyLoaded)
            {
                // The entity manager is initialized before the services, so services registered
                // below can use it.
                ReportInitializer.Load();
                EntityManagerFactory.Initialize(Workspace.Proxy);

                RegisterServices();

                // Set only after every step succeeds. If one throws, the next Load retries all of
                // them.
                m_isAlreadyLoaded = true;
            }
        }

        private void RegisterServices()
        {
            var dialogService = new DialogService();
            dialogService.Initialize(Workspace);

            Workspace.Services.Register(dialogService);
        }



        #endregion
    }
}
