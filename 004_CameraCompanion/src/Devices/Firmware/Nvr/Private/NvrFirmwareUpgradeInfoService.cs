/*
 * Builds the list of NVRs the setup wizard can offer a firmware upgrade for. Without sign-in
 * credentials it returns an empty list at once; otherwise it asks the cached firmware service for
 * products matching the distinct model names, and a web error counts as no products. That product
 * list is merged with bundled firmware versions. Each NVR for which a newer firmware is found
 * becomes an upgrade entry that carries its credentials, its directly connected devices and the
 * one progress callback shared by all entries.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Firmware;
using Axis.Web;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Nvr.Private
{
    internal class NvrFirmwareUpgradeInfoService : INvrFirmwareUpgradeInfoService
    {
        public NvrFirmwareUpgradeInfoService(ITokenCredentialsService tokenCredentialsService, ICachedFirmwareService cachedFirmwareService)
        {
            this.tokenCredentialsService = tokenCredentialsService;
            this.cachedFirmwareService = cachedFirmwareService;
        }

        public async Task<IReadOnlyList<WizardFirmwareUpgradeNvr>> GetWizardFirmwareUpgradeNvrListAsync(IEnumerable<AccessibleWizardNvrInfo> accessibleNvrInfoList,
            Action<FirmwareDownloadProgress> reportAction)
        {
            Parameter.RequiresNotNull(accessibleNvrInfoList, nameof(accessibleNvrInfoList));
            Parameter.RequiresNotNull(reportAction, nameof(reportAction));

            if (!tokenCredentialsService.HasCredentials)
            {
                return new List<WizardFirmwareUpgradeNvr>();
            }

            IEnumerable<Product> availableProducts;
            try
            {
                // Distinct sends each model name once, so several NVRs of the same model share one
                // lookup; the input is enumerated again in the loop below, so it must be
                // re-enumerable.
                availableProducts = await cachedFirmwareService
                    .GetProductsAsync(accessibleNvrInfoList.Select(m => m.ModelName).Distinct());
            }
            catch (AxisWebException exception)
            {
                Log.Warn($"Error when retrieving firmware information, {exception}");
                // Continuing with an empty product list lets the method still return a list
                // instead of throwing on a network or service error.
                availableProducts = Enumerable.Empty<Product>();
            }

            var updatedProducts = BundledAcrFirmwareHelper.GetProductListUpdatedWithBundledAcrFirmwareVersion(availableProducts);

            var nvrUpgradeList = new List<WizardFirmwareUpgradeNvr>();

            foreach (var accessibleNvrInfo in accessibleNvrInfoList)
            {
                var latestFirmwareInfo = FirmwareVersionHelper.TryGetLatestFirmwareInfo(updatedProducts, accessibleNvrInfo.ModelName);
                if (!FirmwareVersionHelper.HasNewerFirmware(accessibleNvrInfo.FirmwareVersion, latestFirmwareInfo))
                {
                    continue;
                }

                Log.Info($"{accessibleNvrInfo.NvrDevice}: {accessibleNvrInfo.FirmwareVersion} -> {latestFirmwareInfo.Version}.");

                // The product type is fixed to PritaRo because every entry here describes an NVR.
                var nvrDeviceModelInfo = new DeviceModelInfo(accessibleNvrInfo.NvrDevice, accessibleNvrInfo.ModelName, accessibleNvrInfo.FirmwareVersion, ProductType.PritaRo);

                // Every entry gets the same reportAction, so a single callback receives download
                // progress for all upgrades.
                nvrUpgradeList.Add(new WizardFirmwareUpgradeNvr(nvrDeviceModelInfo, latestFirmwareInfo, accessibleNvrInfo.NvrDevice.Credentials,
                    accessibleNvrInfo.DirectlyConnectedDevices.Select(c => c.Device), reportAction));
            }

            return nvrUpgradeList.AsReadOnly();
        }

        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ICachedFirmwareService cachedFirmwareService;
    }
}
