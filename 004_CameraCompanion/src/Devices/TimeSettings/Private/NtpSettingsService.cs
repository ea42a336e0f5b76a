/*
 * Routes NTP server reads and writes to one of two services by product type. PritaRo goes to the
 * NVR NTP service and every other type goes to the camera-device NTP service. When setting, a
 * custom server carried in the parameter takes precedence over the configured default setting.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Common.Settings;
using CameraCompanion.Devices.TimeSettings.Private.Ntp;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class NtpSettingsService : INtpSettingsService
    {
        private readonly ICameraDeviceNtpService cameraDeviceNtpService;
        private readonly Ntp.Nvr.INvrNtpService nvrNtpService;
        private readonly INtpServerSetting ntpServerSetting;

        public NtpSettingsService(ICameraDeviceNtpService cameraDeviceNtpService, Ntp.Nvr.INvrNtpService nvrNtpService, INtpServerSetting ntpServerSetting)
        {
            this.cameraDeviceNtpService = cameraDeviceNtpService;
            this.nvrNtpService = nvrNtpService;
            this.ntpServerSetting = ntpServerSetting;
        }

        public Task<bool> SetNtpServerAsync(NtpParameter parameter, CancellationToken ct)
        {
            string ntpServer;

            // If TryGetCustomNtpServer returns true, its out value is used. Otherwise the value of
            // the stored INtpServerSetting applies. The chosen address is then logged and sent.
            ntpServer = parameter.TryGetCustomNtpServer(out var customNtp) ? customNtp : ntpServerSetting.Value;

            Log.Info($"Setting NTP server address on {parameter.Device} to {ntpServer}.");

            if (parameter.ProductType == ProductInfo.ProductType.PritaRo)
            {
                return nvrNtpService.SetNtpServerAsync(parameter.Device, ntpServer, ct);
            }

            // Unknown and all non-PritaRo product types fall through to the camera-device service
            // without validation.
            return cameraDeviceNtpService.SetNtpServerAsync(parameter.Device, ntpServer, ct);
        }

        public Task<DeviceNtpConfig> GetNtpSettingsAsync(Device device, ProductInfo.ProductType productType, CancellationToken ct)
        {
            // Same routing rule as the setter, so reads and writes for a device reach the same
            // service.
            if (productType == ProductInfo.ProductType.PritaRo)
            {
                return nvrNtpService.GetNtpConfigurationAsync(device, ct);
            }

            return cameraDeviceNtpService.GetNtpSettingsAsync(device, ct);
        }
    }
}
