/*
 * Switches a device to HTTPS and records the resulting security mode. The device's connection info
 * yields two VapixDevice endpoints with the same credentials, one HTTP and one HTTPS. The
 * certificate is installed over HTTP. Except for PritaRo products, the user group policy is then
 * set over HTTPS to allow both protocols, and the security mode is read back from the device. The
 * new security mode is written into the device connection info cache. The result is true on
 * success, or false when a VAPIX or cryptographic error occurred.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Devices.Https.Private
{
    internal class HttpsConfigurationService : IHttpsConfigurationService
    {
        private const int MaxSetGroupPolicyAttempts = 5;
        /// <summary>
        /// Waited between failed group policy attempts. With five attempts, the worst case adds
        /// four waits, 16 seconds in total.
        /// </summary>
        private readonly TimeSpan delayBetweenSetGroupPolicyAttempts = TimeSpan.FromSeconds(4);
        private readonly IDeviceCertificateClient deviceCertificateClient;
        private readonly ISecurityModeDeviceClient securityModeDeviceClient;
        private readonly ISecurityModeService securityModeService;
        private readonly IDelayService delayService;
        private readonly ICertificateConfigurationService certificateConfigurationService;
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory;

        public HttpsConfigurationService(IDeviceCertificateClient deviceCertificateClient,
            ISecurityModeDeviceClient securityModeDeviceClient, 
            ISecurityModeService securityModeService, 
            IDelayService delayService, ICertificateConfigurationService certificateConfigurationService,
            IConnectionInfoProvider connectionInfoProvider, IDeviceConnectionInfoCache deviceConnectionInfoCache, IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory)
        {
            this.deviceCertificateClient = deviceCertificateClient;
            this.securityModeDeviceClient = securityModeDeviceClient;
            this.securityModeService = securityModeService;
            this.delayService = delayService;
            this.certificateConfigurationService = certificateConfigurationService;
            this.connectionInfoProvider = connectionInfoProvider;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.vapixDeviceForSecurityModeFactory = vapixDeviceForSecurityModeFactory;
        }

        public Task<bool> ConfigureHttpsAsync(ProductInfo.ProductType productType, Device device)
        {
            Parameter.RequiresNotNull(device);
            return Log.Context(() => ConfigureHttpsSecurityModeAsync(productType, device));
        }

        private async Task<bool> ConfigureHttpsSecurityModeAsync(ProductInfo.ProductType productType, Device device)
        {
            var connectionInfo = await connectionInfoProvider.CreateAsync(device);
            var httpVapixDevice = vapixDeviceForSecurityModeFactory.CreateHttpVapixDevice(connectionInfo, device.Credentials);
            var httpsVapixDevice = vapixDeviceForSecurityModeFactory.CreateHttpsVapixDevice(connectionInfo, device.Credentials);

            // Only VapixException and CryptographicException are mapped to false. Anything else
            // reaches the caller, including failures while creating the connection info and
            // endpoints above.
            try
            {
                // Runs first and over the HTTP endpoint; the HTTPS endpoint is used only after
                // this completes.
                await certificateConfigurationService.ConfigureCertificateAsync(productType, httpVapixDevice, device.SerialNumber);

                Log.Info($"HTTPS enabled {httpVapixDevice} -> {httpsVapixDevice}.");
                SecurityModeInfo securityModeInfo;
                // For PritaRo the security mode is built locally from the two ports instead of
                // being read back from the device.
                if (productType == ProductInfo.ProductType.PritaRo)
                {
                    securityModeInfo = securityModeService.CreateSecurityModeInfo((uint) httpVapixDevice.Port,
                        new HttpsConfiguration((uint) httpsVapixDevice.Port, isConfigured: true));
                }
                else
                {
                    // After the final failed attempt this rethrows a VapixException, which the
                    // catch below turns into false, so the cache is left unchanged.
                    await SetGroupPolicyAsync(httpsVapixDevice);
                    Log.Info($"Updated group policy. HTTPS and HTTP enabled.");

                    securityModeInfo = await GetSecurityModeInfoAsync(httpsVapixDevice);
                }

                // Both branches end here: the cached entry gets the new security mode through With
                // and is stored back with AddOrUpdate.
                var info = await deviceConnectionInfoCache.GetAsync(device);
                var updatedInfo = info.With(securityModeInfo: securityModeInfo);
                deviceConnectionInfoCache.AddOrUpdate(updatedInfo);

                return true;
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to configure HTTPS: {httpVapixDevice}. Error: {e}.");
            }
            catch (CryptographicException e)
            {
                Log.Warn($"Failed to configure HTTPS: {httpVapixDevice}. Error: {e}.");
            }

            return false;
        }

        /// <summary>
        /// Tries up to MaxSetGroupPolicyAttempts times, waiting between failures. For example, if
        /// attempts 1 to 4 fail with VapixException, each is followed by a 4 second wait, and a
        /// success on attempt 5 breaks out of the loop. If attempt 5 fails too, a warning is logged
        /// and the exception is rethrown. Passing CancellationToken.None means these calls cannot
        /// be cancelled from outside.
        /// </summary>
        private async Task SetGroupPolicyAsync(VapixDevice httpsVapixDevice)
        {
            Log.Info($"Setting user group policy on {httpsVapixDevice}.");
            var attempt = 1;
            do
            {
                try
                {
                    Log.Debug($"Setting group policy attempt: {attempt}");
                    // Http | Https combines the two policy flags so both protocols stay enabled.
                    await deviceCertificateClient.SetGroupPolicyAsync(httpsVapixDevice, SecurityModePolicies.Http | SecurityModePolicies.Https, CancellationToken.None);
                    break;
                }
                catch (VapixException)
                {
                    if (attempt >= MaxSetGroupPolicyAttempts)
                    {
                        Log.Warn($"Failed to set group policy on {httpsVapixDevice}. (HTTP may not work.)");
                        throw;
                    }

                    await delayService.WaitAsync(delayBetweenSetGroupPolicyAttempts);
                }

                attempt++;
            } while (attempt <= MaxSetGroupPolicyAttempts);
        }

        /// <summary>
        /// Called after SetGroupPolicyAsync and over the HTTPS endpoint. It cannot be cancelled,
        /// because CancellationToken.None is passed.
        /// </summary>
        private Task<SecurityModeInfo> GetSecurityModeInfoAsync(VapixDevice httpsVapixDevice)
        {
            Log.Info($"Getting security mode info from {httpsVapixDevice}.");
            return securityModeDeviceClient.GetSecurityModeInfoAsync(httpsVapixDevice, CancellationToken.None);
        }
    }
}
