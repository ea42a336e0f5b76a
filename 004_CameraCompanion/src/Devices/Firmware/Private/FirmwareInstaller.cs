/*
 * Installs firmware on a device, either from a file fetched from the firmware server or from a
 * file already on local disk. InstallFirmwareAsync picks the route from the runtime type of the
 * upgrade info. The server route first resolves the device's model name and then downloads the
 * firmware for that model. Both routes end in UploadFirmwareFromPathAsync, which streams the file
 * to the device through the upgrade client wrapper. A failed upload is reported as a
 * FirmwareFileException, and on the server route the downloaded file is deleted before that.
 */
namespace CameraCompanion.Devices.Firmware.Private
{
	using System;
	using System.Threading.Tasks;
	using Axis.Core.Contracts;
	using Axis.Core.Logging;
	using CameraCompanion.Devices.Cache;
    using CameraCompanion.Devices.Firmware.Nvr;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Wrappers.Vapix.FirmwareUpgrade;

    internal class FirmwareInstaller : IFirmwareInstaller
	{
	    private readonly IFirmwareDownloadManager firmwareDownloadManager;
        private readonly IFirmwareUpgradeClientWrapper firmwareUpgradeClientWrapper;
		private readonly IFirmwareFileOperations firmwareFileOperations;
		private readonly IDeviceInfoCache deviceInfoCache;
	    private readonly INvrModelInfoService nvrModelInfoService;

        public FirmwareInstaller(IFirmwareDownloadManager firmwareDownloadManager, IFirmwareUpgradeClientWrapper firmwareUpgradeClientWrapper, IFirmwareFileOperations firmwareFileOperations, IDeviceInfoCache deviceInfoCache, INvrModelInfoService nvrModelInfoService)
		{
            this.firmwareDownloadManager = firmwareDownloadManager;
            this.firmwareUpgradeClientWrapper = firmwareUpgradeClientWrapper;
			this.firmwareFileOperations = firmwareFileOperations;
			this.deviceInfoCache = deviceInfoCache;
            this.nvrModelInfoService = nvrModelInfoService;
		}

        public async Task InstallFirmwareAsync(FirmwareUpgradeInfoBase firmwareUpgradeInfo)
        {
            Parameter.RequiresNotNull(firmwareUpgradeInfo);

            // Pattern matching on the runtime type: only FirmwareUpgradeFromServerInfo takes the
            // server route, and every other subtype goes to the local-file route.
            switch (firmwareUpgradeInfo)
            {
                case FirmwareUpgradeFromServerInfo serverFirmwareUpgradeInfo:
                    await InstallFirmwareFromServerAsync(serverFirmwareUpgradeInfo);
                    break;
                
                default:
                    await InstallFirmwareFromLocalFileAsync(firmwareUpgradeInfo as FirmwareUpgradeFromLocalFileInfo);
                    break;
            }
        }

        private async Task InstallFirmwareFromServerAsync(FirmwareUpgradeFromServerInfo firmwareUpgradeInfo)
        {
            var device = firmwareUpgradeInfo.Device;

            string modelName;
            // PritaRo devices get their model name from the NVR model info service, and all others
            // look it up in the device info cache by serial number. Either lookup may yield null,
            // which the null-conditional turns into a null model name.
            if (firmwareUpgradeInfo.ProductType == ProductType.PritaRo)
            {
                modelName = (await nvrModelInfoService.TryGetNvrModelInfoAsync(firmwareUpgradeInfo.Device))?.ModelName;
            }
            else
            {
                modelName = (await deviceInfoCache.GetDeviceInfoAsync(firmwareUpgradeInfo.Device.SerialNumber))?.ModelName;
            }
            
            // Without a model name the firmware to download can't be chosen, so the upgrade stops
            // here with only a warning and no exception reaches the caller.
            if (string.IsNullOrEmpty(modelName))
            {
                Log.Warn($"Unable to find device info for {device} from cache. Aborting firmware upgrade.");
                return;
            }

            await InstallFirmwareFromServerAsync(firmwareUpgradeInfo, modelName);
        }

        private async Task<bool> InstallFirmwareFromLocalFileAsync(FirmwareUpgradeFromLocalFileInfo firmwareUpgradeInfo)
        {
            var device = firmwareUpgradeInfo.Device;
            var path = firmwareUpgradeInfo.LocalFirmwarePath;

            if (!await UploadFirmwareFromPathAsync(device, path))
            {
                Log.Warn($"Failed firmware upgrade for {device}. Firmware file may be corrupt.");
                throw new FirmwareFileException($"Failed to install firmware on {device}.", null);
            }

            return true;
        }

		private async Task<bool> InstallFirmwareFromServerAsync(FirmwareUpgradeFromServerInfo firmwareUpgradeInfo, string modelName)
		{
		    var device = firmwareUpgradeInfo.Device;
            var firmwareInfo = firmwareUpgradeInfo.FirmwareInfo;

			var path = await DownloadFirmwareAsync(firmwareInfo, modelName).ConfigureAwait(false);

			if (await UploadFirmwareFromPathAsync(device, path))
			{
				return true;
			}
            
			Log.Warn($"Failed firmware upgrade for {modelName} {device}. File may be corrupt.");

			// Deletes the downloaded file for this model and version so that a possibly corrupt
			// download is not reused on the next attempt.
			await firmwareFileOperations.RemoveFileAsync(modelName, firmwareInfo.Version);
			throw new FirmwareFileException($"Failed to install firmware on {device}.", null);
		}

		private Task<string> DownloadFirmwareAsync(Axis.Web.FirmwareLegacy.FirmwareInfo firmwareInfo, string modelName)
		{
            // No progress reporting and no cancellation are wired in for this download.
            return firmwareDownloadManager.DownloadFirmwareAsync(firmwareInfo, modelName, Actions.DoNothing, System.Threading.CancellationToken.None);
		}

        private async Task<bool> UploadFirmwareFromPathAsync(Device device, string path)
        {
            // The await sits inside the using block, so the stream stays open until the upgrade
            // call completes. It is disposed afterwards whether the upgrade succeeds, fails or
            // throws.
            using (var firmwareStream = firmwareFileOperations.OpenFirmwareFile(path))
            {
                return await firmwareUpgradeClientWrapper.StartFirmwareUpgradeAsync(device, firmwareStream, System.Threading.CancellationToken.None);
            }
        }
	}
}
