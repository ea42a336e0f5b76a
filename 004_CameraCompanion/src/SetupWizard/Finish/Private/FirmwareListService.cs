/*
 * Works out which of the given cameras can get a firmware update and returns the matching product
 * entries from the firmware service. With token credentials it asks the service once for the
 * distinct model names and matches each camera to a product by name. It then keeps a camera when
 * FirmwareComparer reports that product's newest firmware as newer than the camera's version.
 * Without credentials, or after an AxisWebException, it logs and returns an empty sequence.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Web;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using static Axis.Core.Contracts.Parameter;
using static System.Linq.Enumerable;

namespace CameraCompanion.SetupWizard.Finish.Private
{
    internal class FirmwareListService : IFirmwareListService
    {
        private readonly IFirmwareService firmwareService;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public FirmwareListService(ITokenCredentialsService tokenCredentialsService, IFirmwareService firmwareService)
        {
            this.firmwareService = firmwareService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task<IEnumerable<Product>> GetUpdateableProductsAsync(IList<WizardCamera> camerasForUpdate, CancellationToken ct)
        {
            if (tokenCredentialsService.HasCredentials)
            {
                try
                {
                    // Distinct means several cameras of one model request that model only once.
                    var firmwareList = await firmwareService.GetProductsAsync(
                                           tokenCredentialsService.GetCredentials(),
                                           camerasForUpdate.Select(c => c.ModelName).Distinct(),
                                           ct);
                    // The query is deferred, so matching and comparison run when the caller
                    // enumerates it, after the try block has been left. A product is yielded once
                    // per qualifying camera, so two qualifying cameras of one model give it twice.
                    return from camera in camerasForUpdate.Select(
                                           camera => new { camera, product = firmwareList.FirstOrDefault(p => p.Name == camera.ModelName) })
                           let latestFirmware = GetLatestFirmwareVersion(camera.product)
                           let cameraFirmware = new FirmwareVersion(camera.camera.FirmwareVersion)
                           where FirmwareComparer.HasNewerFirmware(cameraFirmware, latestFirmware?.Version)
                           select camera.product;
                }
                catch (AxisWebException e)
                {
                    // The error is logged and not rethrown, so control falls through to the empty
                    // result below.
                    Log.Warn("Error when retrieving product firmware list. {0}", e);
                }
            }

            Log.Info("Could not get product firmware list. No token credentials.");
            return Empty<Product>();
        }

        /// <summary>
        /// Returns null when no product matched the camera's model or its firmware list is empty;
        /// otherwise the entry ranked highest by FirmwareComparer.
        /// </summary>
        private static FirmwareInfo GetLatestFirmwareVersion(Product product)
        {
            if (product != null && product.FirmwareList.Any())
            {
                return product.FirmwareList.OrderByDescending(f => f.Version, FirmwareComparer.Instance).First();
            }

            return null;
        }
    }
}
