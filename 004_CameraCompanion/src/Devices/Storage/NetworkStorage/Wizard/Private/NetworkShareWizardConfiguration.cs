/*
 * Holds the answers and results that the network share wizard pages collect, from the chosen
 * device and shares through credentials, install type, selected NVR and the storage cameras.
 * Beyond plain settable properties, it answers two checks over StorageCameras: whether any camera
 * failed its share test, and whether any user name is shared by cameras with different serial
 * numbers.
 */
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private.AddUsers;
using System.Collections.Generic;
using System.Linq;


namespace CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Private
{
	internal class NetworkShareWizardConfiguration
	{
		public INetworkStorageDeviceViewModel Device { get; set; }
		public IEnumerable<string> ShareNames { get; set; }
		public string DiscoveryUserName { get; set; }
		public string DiscoveryPassword { get; set; }
		public NetworkShareInfo CurrentNetworkShareInfo { get; set; }
		public string CurrentNetworkShareAdminPageAddress { get; set; }
		public bool IsEnteringManually { get; set; }
		public bool IsOneClickNasInstallation { get; set; }
		public bool IsPritaRoInstallation { get; set; }
		public SelectableNvr SelectedNvr { get; set; }
		public ConfigureNasResult ConfigureNasResult { get; set; }
		public IEnumerable<IStorageCameraControlViewModel> StorageCameras { get; set; }
		public IEnumerable<IWizardStorageCameraViewModel> WizardCameras { get; set; }
		public string SitePassword { get; set; }

		public bool IsAnyUserMissing()
		{
			// A null or empty camera collection yields false, so no camera means no missing user.
			if (StorageCameras != null)
				return StorageCameras.Any(camera => camera.ShareTestStatus != NetworkShareStatus.Ok);
			return false;
		}

		public bool IsAnyUserDuplicated()
		{
			// Entries with matching serial numbers count once, and null user names are skipped.
			// For example, cameras with serials 1 and 1, both using user x, give false, but
			// serials 1 and 2 both using x give true.
			if (StorageCameras != null)
				return StorageCameras
					.Distinct((IStorageCameraControlViewModel camera1, IStorageCameraControlViewModel camera2) => (camera1.SerialNumber == camera2.SerialNumber))
					.Where(camera => camera.ShareDeviceInfo.UserName != null)
					.GroupBy(c => c.ShareDeviceInfo.UserName)
					.Any(element => element.Count() > 1);

			return false;
		}
	}
}
