/*
 * Sets one NTP server across many devices and reports which ones failed. Each device's connection
 * info is looked up first. Devices reached through a tunnel are pointed at the tunnel's NVR as
 * their time source, while directly reached devices get the supplied address. The two groups run
 * concurrently, each producing a map from device to success flag, and the failures from both are
 * merged into one NtpOperationResult. Per-device writes go through ICameraDeviceNtpService.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.NonCameraDevices;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal partial class DeviceNtpConfigurationService : IDeviceNtpConfigurationService
    {
        private readonly ICameraDeviceNtpService cameraDeviceNtpService;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrIpv6InstallationService nvrIpv6InstallationService;
        private readonly IDeviceConnectionInfoCache connectionInfoCache;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;

        public DeviceNtpConfigurationService(
            ICameraDeviceNtpService cameraDeviceNtpService,
            IDeviceFactory deviceFactory,
            INvrIpv6InstallationService nvrIpv6InstallationService,
            IDeviceConnectionInfoCache connectionInfoCache,
            INonCameraDeviceSettingService nonCameraDeviceSettingService)
        {
            this.cameraDeviceNtpService = cameraDeviceNtpService;
            this.deviceFactory = deviceFactory;
            this.nvrIpv6InstallationService = nvrIpv6InstallationService;
            this.connectionInfoCache = connectionInfoCache;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
        }

        /// <summary>
        /// ntpServerAddress only reaches devices without a tunnel, and tunnel devices get their
        /// NVR's address instead. An empty device list gives a result with no failures.
        /// </summary>
        public async Task<NtpOperationResult> SetNtpServerAsync(IEnumerable<Device> devices, string ntpServerAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(devices, nameof(devices));
            Parameter.RequiresNotNull(ntpServerAddress, nameof(ntpServerAddress));
            Log.Info($"Setting NTP server on the following devices: {string.Join(", ", devices)}");

            var deviceInfoList = await CreateDevicesWithConnectionInfosAsync(devices);

            var ntpTunnelTask = SetNtpOnTunnelDevicesAsync(deviceInfoList.Where(d => d.ConnectionInfo.Tunnel != null), ct);
            var ntpDeviceTask = SetNtpOnDevicesAsync(deviceInfoList.Where(d => d.ConnectionInfo.Tunnel == null).Select(d => d.Device), ntpServerAddress, ct);

            // Both tasks are already running, and waiting on them together lets the later awaits
            // read finished results.
            await Task.WhenAll(ntpTunnelTask, ntpDeviceTask);

            NtpOperationResult tunnelResult = GetNtpOperationResult(await ntpTunnelTask);
            NtpOperationResult deviceResult = GetNtpOperationResult(await ntpDeviceTask);

            return new NtpOperationResult(tunnelResult.DevicesWithError.Concat(deviceResult.DevicesWithError));
        }

        /// <summary>
        /// Looks up connection info one device at a time, in input order, so the grouping step can
        /// test Tunnel without further calls.
        /// </summary>
        private async Task<List<DeviceWithConnectionInfo>> CreateDevicesWithConnectionInfosAsync(IEnumerable<Device> devices)
        {
            var deviceInfoList = new List<DeviceWithConnectionInfo>();

            foreach (Device device in devices)
            {
                var connectionInfo = await connectionInfoCache.GetAsync(device);
                deviceInfoList.Add(new DeviceWithConnectionInfo(device, connectionInfo));
            }

            return deviceInfoList;
        }

        /// <summary>
        /// For each tunnel device, this builds a device for the NVR named by the tunnel's serial
        /// number, reusing the camera's credentials, and prepares it for IPv6 storage. It uses the
        /// NVR's IPv6 address, falling back to the IPv4 address from the non-camera device
        /// settings. NVR preparation is awaited device by device, but the NTP writes are started
        /// without awaiting, so they overlap. An exception from preparation or lookup is not caught
        /// here and fails the whole call. A device key already in results makes Add throw.
        /// </summary>
        private async Task<Dictionary<Device, bool>> SetNtpOnTunnelDevicesAsync(IEnumerable<DeviceWithConnectionInfo> devices, CancellationToken ct)
        {
            var results = new Dictionary<Device, Task<bool>>();

            foreach (var deviceInfo in devices)
            {
                Device nvrDevice = deviceFactory.Create(deviceInfo.ConnectionInfo.Tunnel.SerialNumber, deviceInfo.Device.Credentials);
                await nvrIpv6InstallationService.PrepareNvrForIpv6StorageAsync(nvrDevice, ct);

                var nvrConnectionInfo = await connectionInfoCache.GetAsync(nvrDevice.SerialNumber);

                string ntpAddress = !string.IsNullOrEmpty(nvrConnectionInfo.Ipv6Address) ? nvrConnectionInfo.Ipv6Address : GetIpv4Address(nvrDevice);
                if (string.IsNullOrWhiteSpace(ntpAddress))
                {
                    Log.Warn($"Can't get address from {nvrDevice.SerialNumber}.");
                    // A skipped device is added to results as failed, so it appears among the
                    // failed devices.
                    results.Add(deviceInfo.Device, Task.FromResult(false));
                    continue;
                }

                Log.Debug($"Setting NTP for {deviceInfo.Device} to {ntpAddress}");
                results.Add(deviceInfo.Device, cameraDeviceNtpService.SetNtpServerAsync(deviceInfo.Device, ntpAddress, ct));
            }

            await Task.WhenAll(results.Values);
            // All tasks have completed by now, so reading Result does not block.
            return results.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Result);
        }

        /// <summary>
        /// Returns an empty string when the NVR is not a known non-camera device, and the caller
        /// treats that as having no address.
        /// </summary>
        private string GetIpv4Address(Device nvrDevice)
        {
            if (nonCameraDeviceSettingService.TryGetDevice(nvrDevice.SerialNumber, out NonCameraDevice device))
            {
                return device.Address;
            }

            return string.Empty;
        }

        private async Task<Dictionary<Device, bool>> SetNtpOnDevicesAsync(IEnumerable<Device> devices, string ntpAddress, CancellationToken ct)
        {
            // Every write starts immediately and the writes run concurrently. ToDictionary throws
            // if the same device key appears twice.
            var results = devices.ToDictionary(device => device,
                                               device => cameraDeviceNtpService.SetNtpServerAsync(device, ntpAddress, ct));

            await Task.WhenAll(results.Values);
            return results.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Result);
        }

        private static NtpOperationResult GetNtpOperationResult(Dictionary<Device, bool> results)
        {
            // Only entries with false are kept as failures.
            return new NtpOperationResult(results.Where(kv => !kv.Value).Select(kvp => kvp.Key));
        }
    }
}
