/*
 * Keeps the product list from the firmware service in memory and answers name lookups by filtering
 * it. When the copy is over an hour old, the whole list is fetched again with the current token
 * credentials. [SingleInstance] gives one instance, so every caller shares the cache and its
 * timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.SignIn.OAuth;
using JetBrains.Annotations;


namespace CameraCompanion.Devices.Firmware
{
    [SingleInstance]
    internal class CachedFirmwareService : ICachedFirmwareService
    {
        private readonly IFirmwareService firmwareService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private IEnumerable<Product> cachedProducts = null;
        /// <summary>
        /// MinValue puts the first call far past the age limit, so it always fetches.
        /// </summary>
        private DateTime previousUpdateTime = DateTime.MinValue;

        private TimeSpan MaximumAge { get; } = TimeSpan.FromHours(1);

        public CachedFirmwareService(IFirmwareService firmwareService, ITokenCredentialsService tokenCredentialsService)
        {
            this.firmwareService = firmwareService;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task<IEnumerable<Product>> GetProductsAsync(IEnumerable<string> productNames, CancellationToken ct)
        {
            Parameter.RequiresNotNull(productNames);

            // For example, after an update at 10:00, a call at 10:59 reuses the list and a call at
            // 11:01 fetches it again.
            if (DateTime.Now.Subtract(previousUpdateTime) > MaximumAge)
            {
                Log.Info("Retrieving and updating cache for products");
                cachedProducts = await firmwareService.GetAllProductsAsync(tokenCredentialsService.GetCredentials(), ct);
                previousUpdateTime = DateTime.Now;
            }

            return cachedProducts.Where(p => productNames.Contains(p.Name));
        }
    }
}
