/*
 * Prepares devices for the setup wizard's install step: every camera is wrapped for installation.
 * Firmware upgrade candidates for cameras and NVRs are gathered only when the firmware upgrade
 * setting is enabled. With the setting off, cameras get an empty product list and NVRs an empty
 * list.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Axis.Core.Contracts;
	using CameraCompanion.Devices.Firmware.Nvr;
	using CameraCompanion.SetupWizard;
	using CameraCompanion.SetupWizard.Finish;
	using CameraCompanion.SetupWizard.InstallCameras;
	using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
	using System;

    internal class WizardDevicesToInstallAndUpgradeService : IWizardDevicesToInstallAndUpgradeService
	{
		private readonly INvrInfoRetriever nvrInfoRetriever;
	    private readonly INvrFirmwareUpgradeInfoService nvrFirmwareUpgradeInfoService;
        private readonly IFirmwareListService firmwareListService;
        private readonly IFirmwareUpgradeEnabledSetting firmwareUpgradeEnabledSetting;

        public WizardDevicesToInstallAndUpgradeService(INvrInfoRetriever nvrInfoRetriever, INvrFirmwareUpgradeInfoService nvrFirmwareUpgradeInfoService, IFirmwareListService firmwareListService, IFirmwareUpgradeEnabledSetting firmwareUpgradeEnabledSetting)
	    {
            this.nvrInfoRetriever = nvrInfoRetriever;
            this.nvrFirmwareUpgradeInfoService = nvrFirmwareUpgradeInfoService;
            this.firmwareListService = firmwareListService;
            this.firmwareUpgradeEnabledSetting = firmwareUpgradeEnabledSetting;
	    }

        public async Task<InstallationCameras> GetCamerasToInstallAndUpgradeAsync(IEnumerable<WizardCamera> cameras, Action<FirmwareDownloadProgress> handleProgressAction)
        {
            Parameter.RequiresNotNull(cameras);

            // Every camera is wrapped whether or not upgrades are enabled, and each one gets the
            // same progress callback.
            var installCameras = cameras.Select(camera => new InstallCamera(camera, handleProgressAction)).ToList();

            if (!firmwareUpgradeEnabledSetting.Value)
            {
                return new InstallationCameras(installCameras, new List<Axis.Web.FirmwareLegacy.Product>());
            }

            // Cameras are de-duplicated by serial number before the query, so a device listed
            // twice is looked up once. The installation list above keeps the duplicates.
            var allowedCameras = await firmwareListService.GetUpdateableProductsAsync(cameras.Distinct((cam1, cam2) => cam1.SerialNumber == cam2.SerialNumber).ToList(), System.Threading.CancellationToken.None);

            return new InstallationCameras(installCameras, allowedCameras.ToList());
        }

	    public async Task<IReadOnlyList<WizardFirmwareUpgradeNvr>> GetNvrsToUpgradeAsync(IEnumerable<Device> nvrs, Action<FirmwareDownloadProgress> handleProgressAction)
	    {
            if (!firmwareUpgradeEnabledSetting.Value)
            {
                return new List<WizardFirmwareUpgradeNvr>();
            }

            var accessibleNvrInfoList = new List<AccessibleWizardNvrInfo>();
            // NVRs are queried one after another. Any NVR whose wizard info comes back null is
            // left out, so the upgrade list covers only NVRs that returned info.
            foreach (var nvr in nvrs)
	        {
	            var nvrInfo = await nvrInfoRetriever.TryGetWizardNvrInfoAsync(nvr, System.Threading.CancellationToken.None);
	            if (nvrInfo != null)
	            {
	                accessibleNvrInfoList.Add(nvrInfo);
	            }
	        }

	        // The progress callback is passed through unchanged to the NVR upgrade info service.
	        return await nvrFirmwareUpgradeInfoService.GetWizardFirmwareUpgradeNvrListAsync(accessibleNvrInfoList, handleProgressAction);
        }
	}
}
