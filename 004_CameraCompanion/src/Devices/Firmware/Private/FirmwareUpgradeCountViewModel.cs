/*
 * Exposes how many devices have a firmware upgrade available. The count is kept current by
 * subscribing to the upgrade info service's stream while the view is loaded, and that subscription
 * is disposed on unload.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Axis.UI.Mvvm;

	internal class FirmwareUpgradeCountViewModel : ViewModelBase
	{
		private readonly IFirmwareUpgradeInfoService firmwareUpgradeInfoService;
		private IDisposable availableUpgradesSubscription;

		public FirmwareUpgradeCountViewModel(IFirmwareUpgradeInfoService firmwareUpgradeInfoService)
		{
			this.firmwareUpgradeInfoService = firmwareUpgradeInfoService;
		}

		public int NumberOfDevicesWithAvailableUpgrade
		{
			get => Get<int>();
			private set => Set(value);
		}

		public bool IsAnyDeviceUpdateAvailable => NumberOfDevicesWithAvailableUpgrade > 0;

		public override void OnLoaded()
		{
			availableUpgradesSubscription = firmwareUpgradeInfoService.AvailableUpgradesObservable.Subscribe(OnAvailableUpgradesUpdated);
		}

		public override void OnUnloaded()
		{
			availableUpgradesSubscription.Dispose();
			base.OnUnloaded();
		}

		private void OnAvailableUpgradesUpdated(IEnumerable<FirmwareUpgradeDevice> availableUpgrades)
		{
			NumberOfDevicesWithAvailableUpgrade = availableUpgrades.Count();
			// IsAnyDeviceUpdateAvailable is computed from the count and raises no change of its
			// own, so all properties are re-announced to let bindings see it change.
			NotifyAllPropertiesChanged();
		}
	}
}
