/*
 * Finds the newest supported firmware for a model name and checks it against a device's version.
 * The product is matched by exact, case-sensitive name. Its firmware list is sorted newest first
 * with FirmwareComparer, and the first entry that SupportedFirmwareVersionChecker reports as
 * Supported under ProductType.Unknown is chosen. Null results are logged and returned.
 */
namespace CameraCompanion.Devices.Firmware
{
    using System.Collections.Generic;
    using System.Linq;
    using CameraCompanion.Cameras.AddCameras;
    using CameraCompanion.Devices.ProductInfo;
    using Axis.Core.Logging;
    using Axis.Web.FirmwareLegacy;

    public static class FirmwareVersionHelper
    {
        public static FirmwareInfo TryGetLatestFirmwareInfo(IEnumerable<Product> products, string modelName)
        {
            var product = products.FirstOrDefault(p => p.Name == modelName);
            if (product == null)
            {
                Log.Warn($"The product {modelName} could not be found among the available products.");
                return null;
            }

            var latestFirmwareInfo = TryGetLatestFirmwareInfoForProduct(product);
            if (latestFirmwareInfo == null)
            {
                Log.Info($"No firmwares were found for {modelName}.");
            }
            return latestFirmwareInfo;
        }

        public static bool HasNewerFirmware(FirmwareVersion currentFirmwareVersion, FirmwareInfo latestFirmwareInfo) =>
            FirmwareComparer.HasNewerFirmware(currentFirmwareVersion, latestFirmwareInfo?.Version);

        private static FirmwareInfo TryGetLatestFirmwareInfoForProduct(Product product)
        {
            var sortedFirmwareInfos = product.FirmwareList
                .OrderByDescending(firmwareInfo => firmwareInfo.Version, FirmwareComparer.Instance);
            // Because the order is descending, the first match is the highest supported version.
            return sortedFirmwareInfos.FirstOrDefault(fi => SupportedFirmwareVersionChecker.IsSupported(fi.Version.ToString(), ProductType.Unknown) == FirmwareVersionStatus.Supported);
        }
    }
} 
