using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.UnitManagement.Azure;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Unity; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;
using System;
using DC = Lantedor.AccessControl.UnitManagement;

namespace Lantedor.AccessControl.AccessManager
{
	/// <summary>
	/// Composition root of all Unit Management.
	///
	/// This type initializes units management. It classifies all units and unit connection agents into two categories - on prem and Azure.
	/// Then it connects them with their respective backends (on prem unit management or ACaaS for Azure units.)
	///
	/// When Azure's feature is disabled only on prem is used.
	///
	/// This type may be converted into something more elegant but for now let's say that it is good enough for dynamic dispatch all over the place.
	/// </summary>
	internal class HybridUnitManagementImplementationComponent
	{
		/// <summary>
		/// Units whose extension type equals this value go to the Azure subsystem; every other
		/// value goes on-prem.
		/// </summary>
		private const byte AzureExtensionType = 10;

		private readonly IUnityContainer m_container;
		private readonly string m_azureTag;
		private readonly string m_onPremTag;

		/// <summary>
		/// Starts the unit management subsystems that were set up by <see cref="Initialize"/>.
		/// </summary>
		/// <param name="systemMeasurementConsumerService">Service subscribed to the measurements of each started subsystem.</param>
		public void Start(Lantedor.AccessControl.AccessManager.Services.IMeasurementConsumerService systemMeasurementConsumerService)
		{
			// Resolving the plumber here does nothing beyond getting the instance the constructor
			// registered.
			m_container.Resolve<DiscoveryManagerPlumber>();

			// A null tag means that subsystem was never initialized, so it must not be resolved.
			if (m_azureTag != null)
			{
				var azure = m_container.Resolve<Subsystem>();
				azure.Start();

				if (azure.Measurements != null)
				{
					systemMeasurementConsumerService.Subscribe(azure.Measurements);
				}
			}

			if (m_onPremTag != null)
			{
				var onPrem = m_container.Resolve<DC.Subsystem>();
				onPrem.Start();

				if (onPrem.Measurements != null)
				{
					systemMeasurementConsumerService.Subscribe(onPrem.Measurements);
				}
			}
		}

		#region Setup

		/// <summary>
		/// Set up an <see cref="HybridUnitManagementImplementationComponent"/> with underlying components based
		/// on configuration.
		/// </summary>
		/// <param name="configurationSource">Configuration source.</param>
		/// <param name="container">Container (NOTE: Container will not be configured with a <see cref="HybridUnitManagementImplementationComponent"/> instance.).</param>
		/// <returns>A new, initialized instance of <see cref="HybridUnitManagementImplementationComponent"/>.</returns>
		public static HybridUnitManagementImplementationComponent Initialize(IConfigurationSource configurationSource, IUnityContainer container)
		{
			var accessControlGeneralConfig = configurationSource.GeneralConfig;
			var accessControlAcaasConfig = configurationSource.AcaasConfig;

			string azureTag = null;
			// On-prem is always set up; Azure only when the ACaaS config is enabled, leaving
			// azureTag null otherwise.
			string onPremTag = "OnPrem";

			var overrides = new[]
			{
				typeof(IUnitAddServer),
				typeof(IUnitDiscoveryManager),
				typeof(IUnitConnectionAgentFactory),
			};

			// Inside the subsystem, unnamed registrations of the three overridden interfaces land
			// under "OnPrem", keeping them apart from the unnamed plumbers registered on the
			// parent.
			var onPremContainer = new UnityContainerWithDefaultRegistrationName(container, overrides, onPremTag);

			var onPrem = DC.Subsystem.Initialize(
				new DC.Subsystem.Configuration
				{
					MaximumConnectionsAtATime = accessControlGeneralConfig.MaximumConnectingUnitsCount,
				},
				AccessManagerRole.Instance.RoleEntityGuid,
				onPremContainer);

			// The subsystem is registered under its own type, which is not overridden, so it stays
			// unnamed and Start can resolve it without a tag.
			onPremContainer.RegisterInstance(onPrem);

			if (accessControlAcaasConfig.Enabled)
			{
				azureTag = "Azure";

				var azureContainer = new UnityContainerWithDefaultRegistrationName(container, overrides, azureTag);

				var azure = Subsystem.Initialize(
					new AzureConfiguration
					{
						CertificateThumbprint = accessControlAcaasConfig.CertificateThumbprint,
						GatewayBaseAddress = accessControlAcaasConfig.Gateway,
						OfflineEventsThreshold = accessControlAcaasConfig.OfflineEventsThreshold,
						TenantId = accessControlAcaasConfig.TenantId,
						UnitPollingDelay = accessControlAcaasConfig.UnitPollingDelay,
					},
					azureContainer);

				azureContainer.RegisterInstance(azure);
			}

			// The constructor registers the plumbers unnamed, so unnamed resolves of the three
			// interfaces dispatch by extension type.
			return new HybridUnitManagementImplementationComponent(container, azureTag, onPremTag);
		}

		private HybridUnitManagementImplementationComponent(IUnityContainer parentContainer, string azureTag, string onPremTag)
		{
			m_container = parentContainer;
			m_azureTag = azureTag;
			m_onPremTag = onPremTag;

			UnitConnectionAgentFactoryPlumber connectionAgentFactory =
				new(parentContainer, azureTag, onPremTag);

			UnitAddServerPlumber addServer =
				new(parentContainer, azureTag, onPremTag);

			DiscoveryManagerPlumber discoveryManager =
				new(parentContainer, azureTag, onPremTag);

			parentContainer.RegisterInstance<IUnitConnectionAgentFactory>(connectionAgentFactory, new ContainerControlledLifetimeManager());
			parentContainer.RegisterInstance<IUnitAddServer>(addServer, new ContainerControlledLifetimeManager());
			parentContainer.RegisterInstance<DiscoveryManagerPlumber>(discoveryManager, new ContainerControlledLifetimeManager());
			// One plumber instance serves both as itself and as the unnamed IUnitDiscoveryManager.
			parentContainer.RegisterInstance<IUnitDiscoveryManager>(discoveryManager, new ContainerControlledLifetimeManager());
		}
		#endregion

		#region XXXPlumber (dynamic dispatch)

		private class UnitConnectionAgentFactoryPlumber : IUnitConnectionAgentFactory
		{
			private IUnityContainer m_container;
			private string m_azureTag;
			private string m_onPremTag;

			public UnitConnectionAgentFactoryPlumber(IUnityContainer container, string azureTag, string onPremTag)
			{
				m_container = container;
				m_onPremTag = onPremTag;
				m_azureTag = azureTag;
			}

			public IUnitConnectionAgent Create(Guid unitGuid, string serialNumber, IUnitRepository unitRepository, byte extensionType)
			{
				// With Azure disabled a type-10 unit gets a null key and throws instead of falling
				// back to on-prem.
				var key = extensionType == AzureExtensionType ? m_azureTag : m_onPremTag;
				if (key == null)
					throw new InvalidOperationException($"Missing extension type => Unit Management dispatch: {extensionType}");

				return m_container.Resolve<IUnitConnectionAgentFactory>(key).Create(unitGuid, serialNumber, unitRepository, extensionType);
			}
		}

		private class DiscoveryManagerPlumber : IUnitDiscoveryManager
		{
			private readonly string m_azureTag;
			private readonly string m_onPremTag;
			private readonly IUnityContainer m_container;

			public DiscoveryManagerPlumber(IUnityContainer container, string azureTag, string onPremTag)
			{
				m_container = container;
				m_azureTag = azureTag;
				m_onPremTag = onPremTag;
			}

			public bool CanDiscover(IDeviceExtensionDescriptor descriptor, out string details)
			{
				var key = descriptor.ExtensionType == AzureExtensionType ? m_azureTag : m_onPremTag;
				if (key == null)
					throw new InvalidOperationException($"Missing extension type => Unit discovery dispatch: {descriptor.ExtensionType}");

				// If the DiscoveryManager for the selected tag is not registered, we are somehow in a test context,
				// and we should just assume the descriptor may be used and let the test code sort it out.
				if (!m_container.IsRegistered<IUnitDiscoveryManager>(key))
				{
					details = null;
					return true;
				}

				// Resolving with the tag returns the subsystem's named registration, not this
				// plumber, so there is no recursion.
				return m_container.Resolve<IUnitDiscoveryManager>(key).CanDiscover(descriptor, out details);
			}

			public void ProcessDiscoveryConfiguration(DiscoveryConfiguration config)
			{
				// Both subsystems receive the config; Azure goes first.
				if (m_azureTag != null)
					TryResolveWithTag(m_azureTag)?.ProcessDiscoveryConfiguration(config);
				if (m_onPremTag != null)
					TryResolveWithTag(m_onPremTag)?.ProcessDiscoveryConfiguration(config);
			}

			public void TriggerDiscovery()
			{
				if (m_azureTag != null)
					TryResolveWithTag(m_azureTag)?.TriggerDiscovery();
				if (m_onPremTag != null)
					TryResolveWithTag(m_onPremTag)?.TriggerDiscovery();
			}

			private IUnitDiscoveryManager TryResolveWithTag(string tag)
			{
				if (m_container.IsRegistered<IUnitDiscoveryManager>(tag))
				{
					// The add server for the tag is resolved first so it exists before discovery
					// runs; the result itself is unused.
					m_container.Resolve<IUnitAddServer>(tag);
					return m_container.Resolve<IUnitDiscoveryManager>(tag);
				}

				return null;
			}
		}

		private class UnitAddServerPlumber : IUnitAddServer
		{
			private readonly IUnityContainer m_container;
			private readonly string m_azureTag;
			private readonly string m_onPremTag;

			public UnitAddServerPlumber(IUnityContainer container, string azureTag, string onPremTag)
			{
				m_container = container;
				m_azureTag = azureTag;
				m_onPremTag = onPremTag;
			}

			public void EnrollUnit(Guid guidSourceApp, Guid requestId, byte extensionType, IUnitConnectionInfo target)
			{
				var key = extensionType == AzureExtensionType ? m_azureTag : m_onPremTag;
				if (key == null)
					throw new InvalidOperationException($"Missing extension type => Unit Management dispatch: {extensionType}");

				m_container
					.Resolve<IUnitAddServer>(key)
					.EnrollUnit(guidSourceApp, requestId, extensionType, target);
			}
		}
		#endregion
	}
}
