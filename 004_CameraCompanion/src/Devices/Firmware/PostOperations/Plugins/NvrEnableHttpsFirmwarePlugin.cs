/*
 * NVR post-firmware plugin that switches the NVR to HTTPS when it is not already using it and its
 * firmware version supports it. ExecuteAsync reads the current connection info, checks support
 * from the firmware version, asks the HTTPS configuration service to configure, and on success
 * writes the device's connection info and any cached certificate back into the site settings. Each
 * step runs only if the one before it succeeded, and an NvrException at any point is logged as a
 * warning instead of failing the upgrade.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Https;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SecurityMode;
using CameraCompanion.Wrappers.Vapix.Nvr.Info;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.Devices.Firmware.PostOperations.Plugins
{
    public class NvrEnableHttpsFirmwarePlugin : INvrPostFirmwarePlugin
    {
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private readonly INvrInfoClientWrapper nvrInfoClientWrapper;
        private readonly IHttpsConfigurationService httpsConfigurationService;
        /// <summary>
        /// Source of the connection info written to the site settings once HTTPS has been
        /// configured.
        /// </summary>
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ITrustedDeviceCertificateCache trustedDeviceCertificateCache;
        private readonly ICertificateListSettingsService certificateListSettingsService;

        public NvrEnableHttpsFirmwarePlugin(IConnectionInfoProvider connectionInfoProvider, INvrInfoClientWrapper nvrInfoClientWrapper, IHttpsConfigurationService httpsConfigurationService,
                                            IDeviceConnectionInfoCache deviceConnectionInfoCache, INonCameraDeviceSettingService nonCameraDeviceSettingService,
                                            ITrustedDeviceCertificateCache trustedDeviceCertificateCache, ICertificateListSettingsService certificateListSettingsService)
        {
            this.connectionInfoProvider = connectionInfoProvider;
            this.nvrInfoClientWrapper = nvrInfoClientWrapper;
            this.httpsConfigurationService = httpsConfigurationService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.trustedDeviceCertificateCache = trustedDeviceCertificateCache;
            this.certificateListSettingsService = certificateListSettingsService;
        }

        public async Task ExecuteAsync(Device nvrDevice)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            try
            {
                var connectionInfo = await connectionInfoProvider.CreateAsync(nvrDevice);

                // Nothing to do when the current connection already uses HTTPS.
                if (connectionInfo.SecurityMode is VapixSecurityMode.Https)
                {
                    Log.Info($"Already using HTTPS on {nvrDevice}.");
                    return;
                }

                if (await HttpsIsSupportedAsync(nvrDevice))
                {
                    Log.Info($"HTTPS supported by {nvrDevice}");
                    await ConfigureHttpsAsync(nvrDevice);
                }
                else
                {
                    Log.Info($"HTTPS not supported by the firmware on {nvrDevice}.");
                }
            }
            catch (NvrException ex)
            {
                Log.Warn($"Unable to enable HTTPS on {nvrDevice}. {ex}.");
            }
        }

        public bool CanExecute(NvrExecutionTrigger trigger)
        {
            return trigger == NvrExecutionTrigger.NvrDialogUpgraded;
        }

        /// <summary>
        /// The version is compared as a string against the PritaRo product rules; any status other
        /// than Supported counts as unsupported.
        /// </summary>
        private async Task<bool> HttpsIsSupportedAsync(Device nvrDevice)
        {
            var nvrFirmwareVersion = (await nvrInfoClientWrapper.GetFirmwareVersionAsync(nvrDevice, CancellationToken.None));
            var supportedStatus = SupportedFirmwareVersionChecker.IsHttpsSupported(nvrFirmwareVersion.ToString(), ProductType.PritaRo);

            return supportedStatus == FirmwareVersionStatus.Supported;
        }

        private async Task ConfigureHttpsAsync(Device nvrDevice)
        {
            // A false result leaves the site settings exactly as they are.
            var nvrHttpsWasConfigured = await httpsConfigurationService.ConfigureHttpsAsync(ProductType.PritaRo, nvrDevice);

            if (nvrHttpsWasConfigured)
            {
                await UpdateNvrInSiteSettingsAsync(nvrDevice);
            }
        }

        private async Task UpdateNvrInSiteSettingsAsync(Device nvrDevice)
        {
            // Read only after configuration returned true, so the stored entry takes the
            // connection info from after the switch.
            var updatedConnectionInfo = await deviceConnectionInfoCache.GetAsync(nvrDevice);

            // If the device is missing from the site list, a warning is logged and the certificate
            // step below still runs.
            if (nonCameraDeviceSettingService.TryGetDevice(nvrDevice.SerialNumber, out var nonCameraDevice))
            {
                // Keeps the stored name but replaces the connection info; the product type is
                // always PritaRo.
                var updatedNvrDevice = new NonCameraDevice(nonCameraDevice.Name, updatedConnectionInfo, ProductType.PritaRo);
                nonCameraDeviceSettingService.AddOrUpdate(new[] { updatedNvrDevice });
            }
            else
            {
                Log.Warn($"Could not retrieve device {nvrDevice} from site setting list.");
            }

            // A certificate goes into the settings list only when the trusted cache holds one for
            // this serial number; otherwise nothing happens.
            if (trustedDeviceCertificateCache.TryGetCertificate(nvrDevice.SerialNumber, out var cachedCertificateForDevice))
            {
                certificateListSettingsService.AddOrUpdate(new[] { cachedCertificateForDevice });
            }
        }
    }
}
