/*
 * Presents the inputs assigned to one intrusion area as an editable list on a configuration
 * sub-page. RefreshData reloads the area's inputs from the entity manager into a bound collection
 * and a Guid-keyed map that must stay in step, while the add, populate and remove methods edit
 * both and raise a configuration change unless a reload is in progress. SaveState writes the map's
 * device Guids back to the area. GetUnassignedInputs lists the controller's intrusion sensors that
 * are not used by any other area and are not already on the page. An external update to this
 * area's local data triggers a reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lantedor.IntrusionDetection.Module.EntityItems;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sdk.Entities;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Configurations;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Configurations
{
	/// <summary>
	/// Intrusion area configuration page presenter
	/// </summary>
	[EntityConfigurationSubPage(EntityType.IntrusionArea)]
	public sealed class IntrusionAreaPropertyPagePresenter : ConfigurationSubPagePresenter
	{
		#region Dependency properties

		public static readonly DependencyPropertyKey ParentNamePropertyKey = DependencyProperty.RegisterReadOnly("ParentName", typeof(string), typeof(IntrusionAreaPropertyPagePresenter), new PropertyMetadata(string.Empty));
		public static readonly DependencyPropertyKey PhysicalNamePropertyKey = DependencyProperty.RegisterReadOnly("PhysicalName", typeof(string), typeof(IntrusionAreaPropertyPagePresenter), new PropertyMetadata(string.Empty));
		/// <summary>
		/// Defaults to true until RefreshData computes it from the controller capability and the
		/// area's synchronised state.
		/// </summary>
		private static readonly DependencyPropertyKey CanAddRemoveInputsPropertyKey = DependencyProperty.RegisterReadOnly("CanAddRemoveInputs", typeof(bool), typeof(IntrusionAreaPropertyPagePresenter), new PropertyMetadata(true));

		#endregion

		/// <summary>
		/// Bound list shown on the page; m_devicesMap holds the same items keyed by device Guid,
		/// which is used for the duplicate check and for removal, so every add or remove must touch
		/// both.
		/// </summary>
		private readonly ObservableCollection<IntrusionDeviceItem> m_devices = new ObservableCollection<IntrusionDeviceItem>();
		private readonly Dictionary<Guid, IntrusionDeviceItem> m_devicesMap = new Dictionary<Guid, IntrusionDeviceItem>();

		private IBOIntrusionArea m_boIntrusionArea;
		/// <summary>
		/// True while RefreshData rebuilds the lists, so the populate calls inside it raise no
		/// configuration change and invalidations received meanwhile are ignored.
		/// </summary>
		private bool m_isSettingState;

		public ObservableCollection<IntrusionDeviceItem> Devices
		{
			get { return m_devices; }
		}

		public bool CanAddRemoveInputs
		{
			get { return (bool)GetValue(CanAddRemoveInputsPropertyKey.DependencyProperty); }
			private set { SetValue(CanAddRemoveInputsPropertyKey, value); }
		}

		public string ParentName
		{
			get { return (string)GetValue(ParentNamePropertyKey.DependencyProperty); }
			private set { SetValue(ParentNamePropertyKey, value); }
		}

		public string PhysicalName
		{
			get { return (string)GetValue(PhysicalNamePropertyKey.DependencyProperty); }
			private set { SetValue(PhysicalNamePropertyKey, value); }
		}

		public override int Priority
		{
			get { return 100; }
		}

		protected override ValidFlags MonitoredValidFlags
		{
			get { return ValidFlags.Local; }
		}

		public IntrusionAreaPropertyPagePresenter()
		{
			Name = TLanguage.GetString(216);
			Icon = ImageProvider.GetImageSource(Images.SmallImage.IntrusionArea);
		}

		protected override void OnEntityGuidChanged()
		{
			base.OnEntityGuidChanged();
			m_boIntrusionArea = Entity as IBOIntrusionArea;

			// A null here means the entity is not an intrusion area, and the tab is hidden;
			// federated areas are hidden too.
			IsTabVisible = m_boIntrusionArea != null && m_boIntrusionArea.IsFederated == false;
		}

		protected override void OnProxyEntityInvalidated(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
		{
			// One matching update for this area's local data is enough, so the loop reloads once
			// and stops.
			if (e.IsLocalUpdate || m_isSettingState)
				return;

			foreach (var data in e.Updates)
			{
				if (data.EntityType == EntityType.IntrusionArea && data.EntityGuid == EntityGuid && data.IsFlagSet(ValidFlags.Local))
				{
					RefreshData();
					break;
				}
			}
		}

		public void AddDevice(Guid deviceId)
		{
			bool configurationChanged = false;

			// Do not add existing device
			if (m_devicesMap.ContainsKey(deviceId))
				return;

			var boDevice = Proxy.EntityManager.GetEntity<IBODevice>(deviceId);
			// Unknown Guids and devices that are not intrusion sensors are ignored and raise no
			// change.
			if (boDevice != null && boDevice.DeviceType == DeviceType.IntrusionSensor)
			{
				var ioDeviceItem = new IntrusionDeviceItem(Proxy, boDevice);
				m_devices.Add(ioDeviceItem);
				m_devicesMap.Add(deviceId, ioDeviceItem);
				configurationChanged = true;
			}

			if (configurationChanged && !m_isSettingState)
				FireConfigurationChanged();
		}

		public override IConfigurationSubPageView CreateView()
		{
			return new IntrusionAreaPropertyPage();
		}

		/// <summary>
		/// Reads m_boIntrusionArea without a null check, so the entity must be set. The result is
		/// the sensors minus other areas' inputs minus this page's items; for example, with sensors
		/// {A,B,C}, another area using B and the page holding A, the result is {C}.
		/// </summary>
		public HashSet<Guid> GetUnassignedInputs()
		{
			var hashSet = new HashSet<Guid>();
			var intrusionControllerBO = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(m_boIntrusionArea.IntrusionUnit);

			// If the controller is missing, the result is an empty set rather than an error.
			if (intrusionControllerBO == null)
				return hashSet;

			// Start from the controller existing devices
			foreach (var deviceGuid in intrusionControllerBO.Devices)
			{
				var device = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
				if (device != null && device.DeviceType == DeviceType.IntrusionSensor)
					hashSet.Add(device.EntityGuid);
			}

			// Remove inputs used by other intrusion areas
			foreach (var guid in intrusionControllerBO.IntrusionAreas)
			{
				// This area's saved inputs are skipped here; the page's current, possibly unsaved,
				// list is subtracted below instead.
				if (guid == m_boIntrusionArea.EntityGuid)
					continue;

				var boIntrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(guid);
				if (boIntrusionArea != null)
				{
					foreach (var deviceGuid in boIntrusionArea.Inputs)
						hashSet.Remove(deviceGuid);
				}
			}

			// Finally, remove inputs configured in this area
			foreach (var input in Devices)
				hashSet.Remove(input.Guid);

			return hashSet;
		}

		public void PopulateDevice(Guid deviceId)
		{
			var devices = new List<Guid> { deviceId };
			PopulateDevices(devices);
		}

		/// <summary>
		/// Unlike AddDevice, this does not check for duplicates: a Guid already in the map makes
		/// Dictionary.Add throw.
		/// </summary>
		public void PopulateDevices(IEnumerable<Guid> devices)
		{
			bool configurationChanged = false;

			foreach (var deviceId in devices)
			{
				var boDevice = Proxy.EntityManager.GetEntity<IBODevice>(deviceId);
				if (boDevice != null && boDevice.DeviceType == DeviceType.IntrusionSensor)
				{
					var ioDeviceItem = new IntrusionDeviceItem(Proxy, boDevice);
					m_devices.Add(ioDeviceItem);
					m_devicesMap.Add(deviceId, ioDeviceItem);
					configurationChanged = true;
				}
			}

			if (configurationChanged && !m_isSettingState)
				FireConfigurationChanged();
		}

		public override void RefreshData()
		{
			try
			{
				// The finally block clears this flag even if a lookup throws, so later edits still
				// report changes.
				m_isSettingState = true;

				bool supportIntrusade = true;
				bool isFederated = true;

				// Emptied first, because PopulateDevices below does not skip Guids that are
				// already present.
				m_devices.Clear();
				m_devicesMap.Clear();

				if (m_boIntrusionArea != null)
				{
					// Declare area as federated in order to lock ressources
					isFederated = m_boIntrusionArea.Synchronised;

					PhysicalName = m_boIntrusionArea.PhysicalName;
					var intrusionControllerBO = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(m_boIntrusionArea.IntrusionUnit);
					if (intrusionControllerBO != null)
					{
						ParentName = intrusionControllerBO.Name;
						supportIntrusade = intrusionControllerBO.Capabilities.HasFlag(IntrusionUnitCapabilities.SupportsIntrusade);

						// fill the devices already existing on the server
						var inputs = m_boIntrusionArea.Inputs;
						PopulateDevices(inputs);
					}
				}

				// Inputs are editable only when the controller lacks SupportsIntrusade and the
				// area isn't synchronised. With no area or no controller, supportIntrusade stays
				// true, so editing is off.
				CanAddRemoveInputs = !supportIntrusade && !isFederated;
			}
			finally
			{
				m_isSettingState = false;
			}
		}

		public void RemoveDevice(Guid deviceId)
		{
			var devices = new List<Guid> { deviceId };
			RemoveDevices(devices);
		}

		public void RemoveDevices(IList<Guid> devices)
		{
			bool configurationChanged = false;

			foreach (var deviceId in devices)
			{
				// Guids that are not on the page are skipped and raise no change.
				if (m_devicesMap.TryGetValue(deviceId, out var ioDeviceItem))
				{
					m_devices.Remove(ioDeviceItem);
					m_devicesMap.Remove(deviceId);
					configurationChanged = true;
				}
			}

			if (configurationChanged && !m_isSettingState)
				FireConfigurationChanged();
		}

		protected override bool ResetState(bool removeFromCache)
		{
			// Discards unsaved edits by reloading from the entity before the base reset runs.
			RefreshData();
			return base.ResetState(removeFromCache);
		}

		protected override bool SaveState(bool beforeUnloading)
		{
			if (Entity is IBOIntrusionArea boIntrusionArea)
			{
				// Takes the map's items, which are the same set as Devices, and saves only their
				// Guids.
				var inputs = GetDevices();
				boIntrusionArea.SetInputs(inputs.Select(g => g.Guid));
			}

			return base.SaveState(beforeUnloading);
		}

		internal List<IntrusionDeviceItem> GetDevices()
		{
			// Returns a new list, so changes a caller makes to it don't affect the map.
			return m_devicesMap.Values.ToList();
		}
	}
}
