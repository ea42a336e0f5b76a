/*
 * Enables HTTPS on a device after a firmware upgrade. ExecuteAsync builds the connection info and
 * stops if the device already uses HTTPS. Otherwise CanConfigureHttpsAsync reads the product type
 * and firmware version over plain HTTP and asks SupportedFirmwareVersionChecker whether that
 * firmware supports HTTPS. Only then does ConfigureHttpsAsync run the configuration service. When
 * the service reports success, it stores the HTTPS port in the camera list settings and adds the
 * device's certificate to the site's trusted list.
 */
namespace CameraCompanion.Devices.Firmware.PostOperations
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.Https;
    using CameraCompanion.Devices.ProductInfo;
    using CameraCompanion.Sites.InternetSites.Models;
    using CameraCompanion.SecurityMode;
    using CameraCompanion.Wrappers.Vapix.Param;
    using Axis.Core.Contracts;
    using Axis.Vapix;
    using Axis.Vapix.Param;
    using Axis.Vapix.Parameters;
    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.AddCameras;

    internal class HttpsConfigurationFirmwarePlugin : IDevicePostFirmwarePlugin
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IHttpsConfigurationService httpsConfigurationService;
        private readonly ISecurityModeDeviceClient securityModeDeviceClient;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ICertificateListSettingsService certificateListSettingsService;
        private readonly IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory;

        /// <summary>
        /// Appended to the security-mode client's parameters so that one request returns both the
        /// product type and the firmware version that decide HTTPS support.
        /// </summary>
        public static readonly List<string> AdditionalPostFirmwareHttpsParameters = new List<string>
        {
            Brand.ProdType,
            Axis.Vapix.Parameters.Properties.Firmware.Version
        };

        public HttpsConfigurationFirmwarePlugin(IDeviceConnectionInfoCache deviceConnectionInfoCache, IHttpsConfigurationService httpsConfigurationService, ISecurityModeDeviceClient securityModeDeviceClient, IParamClientWrapper paramClientWrapper, IConnectionInfoProvider connectionInfoProvider, ICameraListSettingService cameraListSettingService, ICertificateListSettingsService certificateListSettingsService, IVapixDeviceForSecurityModeFactory vapixDeviceForSecurityModeFactory)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.httpsConfigurationService = httpsConfigurationService;
            this.securityModeDeviceClient = securityModeDeviceClient;
            this.paramClientWrapper = paramClientWrapper;
            this.connectionInfoProvider = connectionInfoProvider;
            this.cameraListSettingService = cameraListSettingService;
            this.certificateListSettingsService = certificateListSettingsService;
            this.vapixDeviceForSecurityModeFactory = vapixDeviceForSecurityModeFactory;
        }

        public PostFirmwarePluginPriority Priority => PostFirmwarePluginPriority.Top;

        /// <summary>
        /// The triggers argument is not read here; IsValidTriggerForExecution is the gate.
        /// </summary>
        public async Task ExecuteAsync(Device device, DeviceExecutionTriggers triggers)
        {
            Parameter.RequiresNotNull(device);
            
            ConnectionInfo connectionInfo = await connectionInfoProvider.CreateAsync(device);
            // An existing HTTPS connection leaves nothing to configure, so no parameters are
            // requested.
            if (connectionInfo.SecurityMode == VapixSecurityMode.Https)
            {
                Log.Info($"Already using HTTPS on {device}. Skipping HTTPS post firmware upgrade plugin.");
                return;
            }

            if (await CanConfigureHttpsAsync(device, connectionInfo))
            {
                await ConfigureHttpsAsync(device);
            }
        }

        /// <summary>
        /// Runs for either upgrade path, wizard or regular, and for any flag combination that
        /// contains one of them.
        /// </summary>
        public bool IsValidTriggerForExecution(DeviceExecutionTriggers triggers) => triggers.HasFlag(DeviceExecutionTriggers.WizardDeviceUpgraded)
            || triggers.HasFlag(DeviceExecutionTriggers.DeviceUpgraded);

        private async Task ConfigureHttpsAsync(Device device)
        {
            Log.Info($"Setting HTTPS configuration for {device}.");
            var result = await httpsConfigurationService.ConfigureHttpsAsync(ProductType.Camera, device);
            if (result)
            {
                // Reached only after a successful configuration. The cached connection info
                // supplies the HTTPS port, which is saved in the camera list settings under the
                // device's serial number.
                var connectionInfo = await deviceConnectionInfoCache.GetAsync(device);
                HttpsConfiguration connectionSecurityPreferences = new HttpsConfiguration(connectionInfo.SecurityModeInfo.HttpsPort, true);
                cameraListSettingService.UpdateHttpsConfiguration(device.SerialNumber, connectionSecurityPreferences);

                // Trusts the certificate for this one device's serial number on the site.
                certificateListSettingsService.AddTrustedCertificatesToSite(new[] { device.SerialNumber });
            }
        }

        private async Task<bool> CanConfigureHttpsAsync(Device device, ConnectionInfo connectionInfo)
        {
            try
            {
                // The device is still on HTTP here, so an HTTP Vapix device is built from the
                // current connection info and the device credentials.
                VapixDevice vapixDevice = vapixDeviceForSecurityModeFactory.CreateHttpVapixDevice(connectionInfo, device.Credentials);
                NameValueCollection parameterResponse = await paramClientWrapper.GetParametersAsync(
                    vapixDevice,
                    GetPostFirmwareHttpsParameters(), default, userGroup: default(UserGroup));

                string productNameParameterResponse = parameterResponse[Brand.ProdType];
                // Without a product type the device cannot be classified, so HTTPS is not
                // attempted.
                if (productNameParameterResponse == null)
                {
                    Log.Warn($"Failed to parse product type for device: {device}.");
                    return false;
                }

                string firmwareVersion = parameterResponse[Axis.Vapix.Parameters.Properties.Firmware.Version];
                // A missing firmware version is passed on as null, and the checker decides its
                // status.
                if (!FirmwareSupportsHttps(firmwareVersion, GetProductType(productNameParameterResponse)))
                {
                    Log.Info($"HTTPS not supported by Firmware: {firmwareVersion} on Device: {device}.");
                    return false;
                }

                Log.Info($"HTTPS supported by Device: {device}");
                return true;
            }
            catch (VapixException vapixException)
            {
                Log.Warn($"Failed to get firmware version from device: {device}. Error {vapixException}.");
            }

            return false;
        }

        private IEnumerable<string> GetPostFirmwareHttpsParameters()
        {
            // A new list is built on every call, so AddRange never grows the shared static list.
            List<string> parameters = securityModeDeviceClient.GetRequiredParametersList().ToList();
            parameters.AddRange(AdditionalPostFirmwareHttpsParameters);
            return parameters;
        }

        private static bool FirmwareSupportsHttps(string firmwareVersion, ProductType productType)
        {
            FirmwareVersionStatus firmwareHttpsStatus = SupportedFirmwareVersionChecker.IsHttpsSupported(firmwareVersion, productType);
            // Any status other than Supported counts as no HTTPS support.
            return firmwareHttpsStatus == FirmwareVersionStatus.Supported;
        }

        private static ProductType GetProductType(string parameterResponse)
        {
            // Only the exact value "Network Video Door Station" maps to DoorStation. Any other
            // value, including case variants, is treated as a camera.
            return 
                parameterResponse == "Network Video Door Station" ? 
                ProductType.DoorStation : 
                ProductType.Camera;
        }
    }
}
