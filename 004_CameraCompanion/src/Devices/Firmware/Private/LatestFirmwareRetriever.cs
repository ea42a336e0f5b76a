/*
 * Finds the newest firmware for one product name. It asks the firmware service for that product
 * with the given credentials, then orders the product's firmware list by version. It logs a
 * warning and returns null when the server has no such product or the product lists no firmware.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Web.FirmwareLegacy;
using Axis.Web.OAuth;
using JetBrains.Annotations;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class LatestFirmwareRetriever : ILatestFirmwareRetriever
    {
        private readonly IFirmwareService firmwareService;

        public LatestFirmwareRetriever(IFirmwareService firmwareService)
        {
            this.firmwareService = firmwareService;
        }

        [CanBeNull]
        public async Task<FirmwareInfo> GetLatestFirmwareInfoAsync(
            [NotNull] string productName, [NotNull] TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(productName);
            Parameter.RequiresNotNull(credentials);
            
            var products = await firmwareService.GetProductsAsync(credentials, new[] { productName }, ct);
            // Only the first match is used, because only one name was requested.
            var detectedProduct = products.FirstOrDefault();

            if (detectedProduct == null)
            {
                Log.Warn($"The product {productName} could not be found on the server.");
                return null;
            }

            var latestFirmwareInfo = GetLatestFirmwareInfo(detectedProduct);

            if (latestFirmwareInfo == null)
            {
                Log.Warn($"No firmwares were found for {productName}.");
            }

            return latestFirmwareInfo;
        }

        [CanBeNull]
        private static FirmwareInfo GetLatestFirmwareInfo(Product product)
        {
            // Sorting in descending order with FirmwareComparer and taking the first element gives
            // the highest version. An empty list yields null.
            return product.FirmwareList.OrderByDescending(firmwareInfo => firmwareInfo.Version, FirmwareComparer.Instance)
                .FirstOrDefault();
        }
    }
}
