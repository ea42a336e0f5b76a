using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    /// <summary>
    /// Reading side, which NtpConfigurationService merges with the recorders' settings.
    /// </summary>
    internal partial class DeviceNtpConfigurationService
    {
        private readonly ICameraService cameraService;

        public DeviceNtpConfigurationService(
            ICameraDeviceNtpService cameraDeviceNtpService,
            IDeviceFactory deviceFactory,
            INvrIpv6InstallationService nvrIpv6InstallationService,
            IDeviceConnectionInfoCache connectionInfoCache,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            ICameraService cameraService)
            : this(cameraDeviceNtpService, deviceFactory, nvrIpv6InstallationService, connectionInfoCache, nonCameraDeviceSettingService)
        {
            this.cameraService = cameraService;
        }

        /// <summary>
        /// Reads the devices reached directly, in parallel; devices behind a recorder tunnel use
        /// the recorder as their time server, so the recorder's own setting stands for them.
        /// </summary>
        public async Task<IEnumerable<DeviceNtpConfig>> GetNtpSettingsAsync(CancellationToken ct)
        {
            var devices = await CreateDevicesWithConnectionInfosAsync(cameraService.Devices);
            return await Task.WhenAll(devices
                .Where(d => d.ConnectionInfo.Tunnel == null)
                .Select(d => cameraDeviceNtpService.GetNtpSettingsAsync(d.Device, ct)));
        }
    }
}
