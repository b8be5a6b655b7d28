/*
 * Builds a per-role child Unity container from a root container, registers the access control
 * domain, directory proxy bridge, host server subsystem and supporting services into it, and
 * starts them in a fixed sequence. The constructor only initializes and registers. Start must run
 * afterwards, because it resolves the subsystem instances the constructor registered and wires
 * their measurement streams into the measurement consumer service. Event backpressure goes through
 * a composite that fans one cookie out to the caller-supplied injector and to an injector that
 * waits for the proxy entity updater to become idle. Dispose tears down the child container and
 * what it owns.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.AccessManager.BusinessObjects;
using Lantedor.AccessControl.AccessManager.Entities;
using Lantedor.AccessControl.AccessManager.HostServer;
using Lantedor.AccessControl.AccessManager.Interfaces;
using Lantedor.AccessControl.AccessManager.Logging;
using Lantedor.AccessControl.AccessManager.Metrics;
using Lantedor.AccessControl.AccessManager.OneToN;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.AccessManager.WebService;
using Lantedor.AccessControl.CloudHost;
using Lantedor.AccessControl.CloudHost.Interfaces;
using Lantedor.AccessControl.CloudHost.Services;
using Lantedor.AccessControl.CloudHost.Services.ReconnectionService;
using Lantedor.AccessControl.Common.Configuration;
using Lantedor.AccessControl.Domain;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.DirectoryProxyBridge.Properties;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.AccessControl.HostServer.Interfaces;
using Lantedor.AccessControl.Interfaces;
using Lantedor.AccessControl.ReportingServices;
using Lantedor.AccessControl.Services;
using Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler;
using Lantedor.AccessControl.Utils;
using Lantedor.Diagnostics.Logging;
using Lantedor.Directory.Proxy;
using Lantedor.HealthMonitoring.Client;
using Lantedor.HealthMonitoring.Common;
using Lantedor.Platform.BusinessObjects;
using Lantedor.RoleManagement;
using Lantedor.RoleManagement.Interop;
using Lantedor.RoleManagement.Services;
using Lantedor.RoleManagement.Utilities;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Interfaces;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Services;
using Lantedor.ServiceModel.Services.OperatorLogout;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.MethodCallProxies;
using Lantedor.UnitManagement.Common.Configuration;
using Lantedor.UnitManagement.Common.DataModel.Azure;
using Lantedor.UnitManagement.Common.Interfaces;
using Lantedor.UnitManagement.Common.Services;
using Lantedor.UnitManagement.Common.Services.DeviceSetup;
using Lantedor.UnitManagement.Common.Services.FeatureRule;
using Lantedor.UnitManagement.Common.Services.PlatformUnitManager;
using Lantedor.UnitManagement.Common.UnitConnection.Scheduler;
using Lantedor.UnitManagement.Common.UnitManager;
using Lantedor.UnitManagement.Common.Wogan;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;
using ContainerControlledLifetimeManager = Unity.Lifetime.ContainerControlledLifetimeManager;
using ExternallyControlledLifetimeManager = Unity.Lifetime.ExternallyControlledLifetimeManager;
using InjectionConstructor = Unity.Injection.InjectionConstructor;
using Subsystem = Lantedor.AccessControl.AccessManager.HostServer.Subsystem;
using Lantedor.AccessControl.AccessManager.Tasks;
using Lantedor.AccessControl.GenericButtons.Services;
using Lantedor.AccessControl.SedonaOneToNService.Interfaces;

namespace Lantedor.AccessControl.AccessManager
{
    public class AccessManagerRoleReportingSubsystemDependencies : IDisposable
    {
        /// <summary>
        /// Child of the root container passed to the constructor; registrations made here stay
        /// local to this role, while types not registered here resolve through the parent's
        /// registrations.
        /// </summary>
        public readonly IUnityContainer InstanceContainer;

        private readonly CompositeDisposable m_otherResources = new CompositeDisposable(); // dispose stuff from here instead of cluttering dependencies in unity
        private readonly AtomicBoolean m_isDisposed = new AtomicBoolean();
        /// <summary>
        /// Resolved on every access, so a Guid registered under the name "Role" must be visible to
        /// InstanceContainer, directly or through the root container, before the bridge is
        /// initialized.
        /// </summary>
        Guid RoleEntityGuid => InstanceContainer.Resolve<Guid>("Role");
        private readonly string m_connectionString;
        private readonly IDatastoreProxy m_directoryProxy;
        private readonly ILogger m_serviceLogger;

        public AccessManagerRoleReportingSubsystemDependencies(IDatastoreProxy directoryProxy, ILogger serviceLogger, string connectionString, IConfigurationSource configurationSource, IReportingEventWriter eventWriter, IExtensionEventProcessingServiceBackpressureInjector eventWriterCoordinationService, UnityContainer rootContainer)
        {
            m_directoryProxy = directoryProxy;
            m_serviceLogger = serviceLogger;
            m_connectionString = connectionString;

            InstanceContainer = ((IUnityContainer)rootContainer).CreateChildContainer();

            // Registered before the bridge and host server subsystems are initialized, so any
            // resolution of Domain.Subsystem during those calls yields this instance; the
            // container-controlled lifetime also makes InstanceContainer dispose it.
            var accessControlSubsystemDomain = Domain.Subsystem.Initialize(InstanceContainer);
            InstanceContainer.RegisterInstance(accessControlSubsystemDomain, new ContainerControlledLifetimeManager());
            var directoryProxyBridgeSubsystem = DirectoryProxyBridge.Subsystem.Initialize(RoleEntityGuid, InstanceContainer);
            InstanceContainer.RegisterInstance(directoryProxyBridgeSubsystem);

            // Named string registration; consumers receive it only when they ask for the name
            // "ReportQueryConnectionString".
            InstanceContainer.RegisterInstance("ReportQueryConnectionString", m_connectionString);
            // Singleton within this container, so the instance Start calls Initialize on is the
            // same one other consumers receive.
            InstanceContainer.RegisterType<ProxyActionsHandler, ProxyActionsHandler>(new ContainerControlledLifetimeManager());

            var accessManagerSubsystem = Subsystem.Initialize(InstanceContainer);
            InstanceContainer.RegisterInstance(accessManagerSubsystem);

            // EntityUpdaterCoordination has no explicit registration; Unity builds it as a
            // concrete type and injects IProxyEntityUpdaterService from the container, so this
            // line depends on the initializers above. The composite then replaces the caller's
            // injector for everything resolved from this child container.
            var coordinationComponent = new CompositeCoordination(eventWriterCoordinationService, InstanceContainer.Resolve<EntityUpdaterCoordination>());
            InstanceContainer.RegisterInstance(typeof(IExtensionEventProcessingServiceBackpressureInjector), coordinationComponent, new ContainerControlledLifetimeManager());

            // Externally controlled, so disposing InstanceContainer does not dispose the
            // caller-owned event writer.
            InstanceContainer.RegisterInstance(typeof(IReportingEventWriter), eventWriter, new ExternallyControlledLifetimeManager());

            InstanceContainer.RegisterType<IOutputBehaviorRunnerService, OutputBehaviorRunnerService>(new ContainerControlledLifetimeManager());
            InstanceContainer.RegisterType<ISharedUnitOwnershipManager, RoleSharedUnitOwnership>(new ContainerControlledLifetimeManager());
            // Also externally controlled, so the container does not dispose ReportingService
            // instances it creates.
            InstanceContainer.RegisterType<IStreamingReportingService, ReportingService>(new ExternallyControlledLifetimeManager());
            InstanceContainer.RegisterType<IAccessControlDataModel, AccessManagerProxyDataModel>(new ContainerControlledLifetimeManager());
            InstanceContainer.RegisterType<IAccessPointGroupRepository, AccessPointGroupRepository>(new ContainerControlledLifetimeManager());
            // The three health checkers are container singletons, so the instances started at the
            // end of Start are the ones the container later disposes.
            InstanceContainer.RegisterType<UnitDiscoverabilityHealthCheckerService, UnitDiscoverabilityHealthCheckerService>(new ContainerControlledLifetimeManager());
            InstanceContainer.RegisterType<UnitPingHealthCheckerService, UnitPingHealthCheckerService>(new ContainerControlledLifetimeManager());
            InstanceContainer.RegisterType<UnitExtensionHealthCheckerService, UnitExtensionHealthCheckerService>(new ContainerControlledLifetimeManager());
            // Runs after every registration above, so the component's initialization can resolve
            // them; it also receives the configuration source directly.
            var hybridUnitManagementComponent = HybridUnitManagementImplementationComponent.Initialize(configurationSource, InstanceContainer);

            InstanceContainer.RegisterInstance(hybridUnitManagementComponent, new ContainerControlledLifetimeManager());
        }

        public void Dispose()
        {
            // Logged before the guard, so every call writes this trace, repeated calls included.
            m_serviceLogger.TraceInformation("ConnectionDependencies Dispose");
            // When CompareAndSwap reports false, the method returns without disposing anything.
            if (!m_isDisposed.CompareAndSwap(true, false))
            {
                return;
            }
            // Disposing the child container releases container-controlled singletons such as the
            // Domain subsystem and the coordination composite, but not the externally controlled
            // event writer.
            m_otherResources.Dispose();
            InstanceContainer.Dispose();
        }

        /// <summary>
        /// Must be awaited after construction, because every step resolves instances registered by
        /// the constructor or by the initializers it called.
        /// </summary>
        public async Task Start()
        {
            var systemMeasurementConsumerService = InstanceContainer.Resolve<IMeasurementConsumerService>();

            var directoryProxyBridge = InstanceContainer.Resolve<DirectoryProxyBridge.Subsystem>();
            // The bridge start is awaited before the domain subsystem is started.
            await directoryProxyBridge.Start();

            var domainSubsystem = InstanceContainer.Resolve<Domain.Subsystem>();
            domainSubsystem.Start();
            // The measurements of each subsystem feed the single consumer service resolved at the
            // top.
            systemMeasurementConsumerService.Subscribe(domainSubsystem.Measurements);
            systemMeasurementConsumerService.Subscribe(directoryProxyBridge.Measurements);

            var hostServerSubsystem = InstanceContainer.Resolve<HostServer.Subsystem>();
            // Collection is started and its stream subscribed before the host server's Start is
            // awaited.
            hostServerSubsystem.StartMeasurementsCollection();
            systemMeasurementConsumerService.Subscribe(hostServerSubsystem.Measurements);
            await hostServerSubsystem.Start();
            var hybridUnitManager = InstanceContainer.Resolve<HybridUnitManagementImplementationComponent>();

            // The unit manager receives the consumer service itself instead of having a stream
            // subscribed here.
            hybridUnitManager.Start(systemMeasurementConsumerService);

            InstanceContainer.Resolve<CloseTcpConnectionsOnDisconnectionService>().Start();

            InstanceContainer.Resolve<ProxyActionsHandler>().Initialize();
            // Applies the discovery configuration as it is at this moment; Current is read only
            // once.
            InstanceContainer.Resolve<IUnitDiscoveryManager>().ProcessDiscoveryConfiguration(
                InstanceContainer.Resolve<IDiscoveryConfigurationSource>().Current);

            // The health checkers start last, after the discovery configuration has been
            // processed.
            InstanceContainer.Resolve<UnitDiscoverabilityHealthCheckerService>().Start();
            InstanceContainer.Resolve<UnitExtensionHealthCheckerService>().Start();
            InstanceContainer.Resolve<UnitPingHealthCheckerService>().Start();

        }

        #region Internal entity updater coordination

        /// <summary>
        /// Presents two injectors as one: it hands out a single fixed cookie and keeps the inner
        /// cookies in fields.
        /// </summary>
        private class CompositeCoordination : IExtensionEventProcessingServiceBackpressureInjector
        {
            private readonly IExtensionEventProcessingServiceBackpressureInjector m_case1;
            private readonly IExtensionEventProcessingServiceBackpressureInjector m_case2;

            private int m_case1cookie;
            private int m_case2cookie;
            /// <summary>
            /// Sentinel returned from every GetCookieAsync call; the real inner cookies live in the
            /// two fields above.
            /// </summary>
            private int m_myCookie = -666;

            public CompositeCoordination(IExtensionEventProcessingServiceBackpressureInjector case1, IExtensionEventProcessingServiceBackpressureInjector case2)
            {
                m_case1 = case1;
                m_case2 = case2;
            }

            public async Task<int> GetCookieAsync()
            {
                // Awaits both inner cookies in sequence and stores them. A later call overwrites
                // them, so WaitForMessagesCompletedAsync uses the pair from the most recent call.
                m_case1cookie = await m_case1.GetCookieAsync();
                m_case2cookie = await m_case2.GetCookieAsync();

                return m_myCookie;
            }

            public Task WaitForMessagesCompletedAsync(int cookie)
            {
                // Any cookie other than the sentinel ends the process immediately through
                // Environment.FailFast.
                if (cookie != m_myCookie)
                {
                    Environment.FailFast("wrong");
                }
                // Completes only when both inner waits complete; a fault in either one faults the
                // returned task.
                return Task.WhenAll(m_case1.WaitForMessagesCompletedAsync(m_case1cookie), m_case2.WaitForMessagesCompletedAsync(m_case2cookie));
            }
        }

        /// <summary>
        /// Ignores the cookie: it hands out 0 and returns an already-completed task.
        /// </summary>
        private class NoCoordination : IExtensionEventProcessingServiceBackpressureInjector
        {
            public Task<int> GetCookieAsync()
            {
                return Task.FromResult(0);
            }

            public Task WaitForMessagesCompletedAsync(int cookie)
            {
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Backpressure injector whose wait completes when the proxy entity updater's WaitForIdle
        /// task completes.
        /// </summary>
        private class EntityUpdaterCoordination : IExtensionEventProcessingServiceBackpressureInjector
        {
            private readonly IProxyEntityUpdaterService m_updater;
            /// <summary>
            /// Sentinel that GetCookieAsync always returns; WaitForMessagesCompletedAsync rejects
            /// any other value with FailFast.
            /// </summary>
            private int m_myCookie = -333;

            public EntityUpdaterCoordination(IProxyEntityUpdaterService updater)
            {
                m_updater = updater;
            }

            public Task<int> GetCookieAsync()
            {
                return Task.FromResult(m_myCookie);
            }

            public Task WaitForMessagesCompletedAsync(int cookie)
            {
                if (cookie != m_myCookie)
                {
                    Environment.FailFast("wrong");
                }
                return m_updater.WaitForIdle();
            }
        }

        #endregion
    }
}
