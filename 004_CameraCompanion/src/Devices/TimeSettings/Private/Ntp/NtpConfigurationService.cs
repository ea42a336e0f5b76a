/*
 * Reads and writes the NTP server setting across cameras and NVRs by combining two lower-level
 * configuration services. Reading collects per-device NTP configurations from both services and
 * folds them into one summary. The summary tells whether every configured device uses the default
 * server, the same custom server, or a mix. Writing first sets the server on each NVR device in
 * parallel, then on cameras that have no tunnel in their connection info. Every device that failed
 * in either phase is merged into one result.
 */
using System;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal class NtpConfigurationService : INtpConfigurationService
    {
        private readonly IDeviceNtpConfigurationService deviceNtpConfigurationService;
        private readonly INvrNtpConfigurationService nvrNtpConfigurationService;
        private readonly ICameraService cameraService;
        private readonly INvrService nvrService;
        private readonly IDeviceConnectionInfoCache connectionInfoCache;

        public NtpConfigurationService(IDeviceNtpConfigurationService deviceNtpConfigurationService,
            INvrNtpConfigurationService nvrNtpConfigurationService,
            ICameraService cameraService,
            INvrService nvrService,
            IDeviceConnectionInfoCache connectionInfoCache)
        {
            this.deviceNtpConfigurationService = deviceNtpConfigurationService;
            this.nvrNtpConfigurationService = nvrNtpConfigurationService;
            this.cameraService = cameraService;
            this.nvrService = nvrService;
            this.connectionInfoCache = connectionInfoCache;
        }

        public async Task<NtpSettings> GetNtpSettingsAsync(CancellationToken ct)
        {
            // Device results are fetched before NVR results, and the two are concatenated so the
            // summary treats cameras and NVRs alike.
            var devicesNtpSettings = await deviceNtpConfigurationService.GetNtpSettingsAsync(ct);
            var nvrNtpSettings = await nvrNtpConfigurationService.GetNtpSettingsAsync(ct);

            return ToNtpSettings(devicesNtpSettings.Concat(nvrNtpSettings));
        }

        public async Task<NtpOperationResult> SetNtpServerAsync(string ntpServerAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(ntpServerAddress, nameof(ntpServerAddress));

            Log.Info($"Setting NTP server to: {ntpServerAddress}.");

            // Only the failed devices are kept from the NVR step; they are joined with the camera
            // failures to build a single result.
            var nvrsWithErrors = await SetNtpOnNvrsAsync(ntpServerAddress, ct);
            var nonTunnelCameraResult = await SetNtpOnNotTunneledCamerasAsync(ntpServerAddress, ct);

            return new NtpOperationResult(nvrsWithErrors.Concat(nonTunnelCameraResult.DevicesWithError));
        }

        private async Task<NtpOperationResult> SetNtpOnNotTunneledCamerasAsync(string ntpServerAddress, CancellationToken ct)
        {
            var devicesToConfigure = await GetNonTunnelDevicesAsync();
            Log.Debug($"Setting NTP on tunnel cameras to: {ntpServerAddress}.");

            // Devices reached through a tunnel were filtered out above and get no setting from
            // this method.
            var cameraUpdateResult = await deviceNtpConfigurationService.SetNtpServerAsync(devicesToConfigure, ntpServerAddress, ct);
            Log.Debug($"All cameras updated successfully: {cameraUpdateResult.Successful}.");
            return cameraUpdateResult;
        }

        private async Task<IEnumerable<Device>> SetNtpOnNvrsAsync(string ntpServerAddress, CancellationToken ct)
        {
            Log.Debug($"Setting NTP on NVR to: {ntpServerAddress}.");
            // Each NVR device gets its own call, all awaited together with Task.WhenAll, and the
            // failures of each call are flattened into one sequence.
            return (await Task.WhenAll(nvrService.Devices.Select(d => nvrNtpConfigurationService.SetNtpServerAsync(d, ntpServerAddress, ct))))
                .SelectMany(x => x.DevicesWithError);
        }

        private async Task<IEnumerable<Device>> GetNonTunnelDevicesAsync()
        {
            // Connection info is looked up for all camera devices at once, and each result is
            // paired with its device so the filter can return the device itself.
            var cameraTasks = cameraService.Devices.Select(async device =>new {ConnectionInfo = await connectionInfoCache.GetAsync(device),Device =  device});
            var devices = await Task.WhenAll(cameraTasks);
            // A null Tunnel marks a device reached directly, and only those devices are returned.
            return devices.Where(d => d.ConnectionInfo.Tunnel == null).Select(d => d.Device);
        }

        private static NtpSettings ToNtpSettings(IEnumerable<DeviceNtpConfig> ntpResults)
        {
            // Devices whose NTP is not configured are ignored; if none remain, every flag is false
            // and no address is given.
            var successfulResults = ntpResults.Where(result => result.IsConfigured).ToList();

            if (successfulResults.Count == 0)
            {
                return new NtpSettings(false, false, false, null);
            }
            // Checked first, so a set where every configured device uses the default server is
            // reported that way before any custom-server rule is tried.
            if (successfulResults.All(result => result.IsUsingDefaultNtp))
            {
                Log.Info("Cameras are using default NTP server");
                return new NtpSettings(isAllCamerasUsingDefaultNtp: true, 
                    isAllCamerasUsingCustomNtp: false,
                    isAllCamerasUsingSameCustomNtp: false, 
                    customNtpAddress: null);
            }

            if (successfulResults.All(result => result.IsUsingCustomNtp))
            {
                // Example: all devices are custom with addresses a and b, so the count is 2. The
                // summary then says they do not share one server and carries the first address, a.
                if (successfulResults.Distinct((r1, r2) => r1.CustomNtpAddress == r2.CustomNtpAddress).Count() > 1)
                {
                    Log.Info("Cameras are using different custom NTP servers");
                    var customNtpAddress = successfulResults.First(result => result.IsUsingCustomNtp).CustomNtpAddress;
                    return new NtpSettings(isAllCamerasUsingDefaultNtp: false,
                        isAllCamerasUsingCustomNtp: false,
                        isAllCamerasUsingSameCustomNtp: false,
                        customNtpAddress: customNtpAddress);
                }
            }

            // Reached when all devices are custom and their addresses match, e.g. a and a, which
            // gives the same-server summary with that address.
            if (successfulResults.All(result => result.IsUsingCustomNtp))
            {
                var customNtpAddress = successfulResults.First(result => result.IsUsingCustomNtp).CustomNtpAddress;
                Log.Info("Cameras are using custom NTP server: {0}", customNtpAddress);
                return new NtpSettings(isAllCamerasUsingDefaultNtp: false,
                    isAllCamerasUsingCustomNtp: true,
                    isAllCamerasUsingSameCustomNtp: true,
                    customNtpAddress: customNtpAddress);
            }

            // A mix such as a, a and default is reported as neither all default nor all custom,
            // and the first custom address is kept for display.
            if (successfulResults.Any(result => result.IsUsingCustomNtp))
            {
                Log.Info("Cameras are using both default and custom NTP servers");
                var customNtpAddress = successfulResults.First(result => result.IsUsingCustomNtp).CustomNtpAddress;
                return new NtpSettings(isAllCamerasUsingDefaultNtp: false,
                    isAllCamerasUsingCustomNtp: false,
                    isAllCamerasUsingSameCustomNtp: false,
                    customNtpAddress: customNtpAddress);
            }

            // Reached when no configured device uses a custom server and not all of them use the
            // default.
            return new NtpSettings(false, false, false, null);
        }
    }
}
