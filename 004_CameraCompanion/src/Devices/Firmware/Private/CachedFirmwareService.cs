/*
 * Keeps the full firmware product list in memory for up to an hour and filters it by product name
 * on each call. It is registered as a single instance, so every caller shares the same cache and
 * refresh timestamp.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Firmware.Private
{
    [SingleInstance]
    internal class CachedFirmwareService : ICachedFirmwareService
    {
        private IEnumerable<Product> cachedProducts = Enumerable.Empty<Product>();
        private readonly IFirmwareService firmwareService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private DateTime previousUpdateTime = DateTime.MinValue;

        public CachedFirmwareService(IFirmwareService firmwareService, ITokenCredentialsService tokenCredentialsService)
        {
            this.firmwareService = firmwareService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        private TimeSpan MaximumAge { get; } = TimeSpan.FromHours(1.0);

        public async Task<IEnumerable<Product>> GetProductsAsync(IEnumerable<string> productNames, CancellationToken ct = default)
        {
            Parameter.RequiresNotNull(productNames, nameof(productNames));

            // previousUpdateTime starts at DateTime.MinValue, so the first call always refreshes.
            // After an update at 10:00, a call at 10:30 reuses the cache and a call at 11:01
            // fetches again.
            if (DateTime.Now.Subtract(previousUpdateTime) > MaximumAge)
            {
                var credentials = tokenCredentialsService.GetCredentials();
                if (credentials == null)
                {
                    Log.Info("No credentials found. Firmware product list cannot be retrieved.");
                    // The timestamp is not advanced here, so the next call tries again once
                    // credentials exist.
                    cachedProducts = Enumerable.Empty<Product>();
                }
                else
                {
                    Log.Info("Retrieving and updating cache for products.");
                    // If this fetch throws, previousUpdateTime is left unchanged and the exception
                    // reaches the caller.
                    cachedProducts = await firmwareService.GetAllProductsAsync(credentials, ct);
                    previousUpdateTime = DateTime.Now;
                }
            }

            // The filter is deferred; productNames is searched once per cached product each time
            // the caller enumerates the result.
            return cachedProducts.Where(p => productNames.Contains(p.Name));
        }
    }
}
