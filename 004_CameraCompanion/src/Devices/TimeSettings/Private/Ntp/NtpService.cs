/*
 * Reads and writes the NTP server across all devices behind the known cameras. Devices are taken
 * once per distinct serial number. Each call starts one task per device on the device NTP service
 * and awaits them all together. Reading merges the per-device configs into one NtpSettings that
 * tells whether the devices agree on the default server, agree on one custom server, or disagree.
 * Writing the default server writes the address held in the NTP server setting through the custom
 * path. The write result lists every camera on each device whose write returned false.
 */
using CameraCompanion.Cameras;
using Axis.Core.Logging;
using CameraCompanion.Connection;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal class NtpService : INtpService
    {
        private readonly INtpServerSetting ntpServerSetting;
        private readonly ICameraService cameraService;
        private readonly IDeviceNtpService deviceNtpService;

        public NtpService(INtpServerSetting ntpServerSetting,
                          ICameraService cameraService,
                          IDeviceNtpService deviceNtpService)
        {
            this.ntpServerSetting = ntpServerSetting;
            this.cameraService = cameraService;
            this.deviceNtpService = deviceNtpService;
        }

        public async Task<NtpSettings> GetNtpSettingsAsync(CancellationToken ct)
        {
            var tasks = new List<Task<DeviceNtpConfig>>();

            foreach (var device in GetDevices())
            {
                tasks.Add(deviceNtpService.GetNtpSettingsAsync(device, ct));
            }

            // WhenAll keeps the results in device order, and if any device task faults, the await
            // rethrows and no merged settings are returned.
            var results = await Task.WhenAll(tasks);
            return MergeNtpResult(results);
        }

        public Task<NtpOperationResult> SetDefaultNtpServerAsync(CancellationToken ct)
        {
            // The default is applied through the same path as a custom address, using the
            // configured setting's value.
            return SetCustomNtpServerAsync(ntpServerSetting.Value, ct);
        }

        public async Task<NtpOperationResult> SetCustomNtpServerAsync(string address, CancellationToken ct)
        {
            Log.Info("Setting NTP server to: {0}", address);

            // Keyed by device so that a failed write can be traced back to the cameras on that
            // device.
            var results = new Dictionary<Device, Task<bool>>();

            foreach (var device in GetDevices())
            {
                results.Add(device, deviceNtpService.SetNtpServerAsync(device, address, ct));
            }

            // Every task has finished after this await, so reading Result afterwards does not
            // block, and a faulted task rethrows here first.
            await Task.WhenAll(results.Values);

            return GetNtpOperationResult(results);
        }

        /// <summary>
        /// Keeps the devices whose task returned false, expanded to every camera on each one.
        /// </summary>
        private NtpOperationResult GetNtpOperationResult(Dictionary<Device, Task<bool>> results)
        {
            // For example, if device A returns true and device B returns false, the result holds
            // every camera that the camera service lists under B's serial number.
            return new NtpOperationResult(results.Where(kv => !kv.Value.Result)
                                                 .SelectMany(kv => cameraService.GetCamerasForDevice(kv.Key.SerialNumber)));
        }

        private IEnumerable<Device> GetDevices()
        {
            // Cameras with the same serial number collapse to one, so a device with several
            // cameras is queried and written only once.
            return cameraService.Cameras.Distinct((camera1, camera2) => camera1.SerialNumber == camera2.SerialNumber)
                                        .Select(camera => camera.Device);
        }

        private static NtpSettings MergeNtpResult(IEnumerable<DeviceNtpConfig> ntpResults)
        {
            // Devices with neither flag set are ignored, and if none remain, All is true for the
            // empty list, so the first branch reports the default server.
            var validResults = ntpResults.Where(result => result.IsConfigured)
                                         .ToList();

            if (validResults.All(result => result.IsUsingDefaultNtp))
            {
                Log.Info("Cameras are using default NTP server");
                return new NtpSettings(isUsingDefault: true,
                                       isUsingCustom: false,
                                       synchronizeWithConnectedDevices: false,
                                       customServerAddress: null);
            }

            if (validResults.All(result => result.IsUsingCustomNtp))
            {
                // Counts the distinct custom addresses, so two devices on one address and a third
                // device on another give 2.
                var multipleCustomAddresses = validResults.Distinct((r1, r2) => r1.CustomNtpAddress == r2.CustomNtpAddress).Count() > 1;

                if (multipleCustomAddresses)
                {
                    Log.Info("Cameras are using different custom NTP servers");

                    // The first device's address is reported with both flags false, which marks
                    // the settings as inconsistent.
                    var inconsistentAddress = validResults.First(result => result.IsUsingCustomNtp)
                                                          .CustomNtpAddress;
                    return new NtpSettings(isUsingDefault: false,
                                           isUsingCustom: false,
                                           synchronizeWithConnectedDevices: false,
                                           customServerAddress: inconsistentAddress);
                }
            }

            // This holds here only when every valid device uses custom NTP with one shared
            // address, because the mismatched case has already returned.
            if (validResults.All(result => result.IsUsingCustomNtp))
            {
                var customNtp = validResults.First(result => result.IsUsingCustomNtp).CustomNtpAddress;
                Log.Info("Cameras are using custom NTP server: {0}", customNtp);
                // This is the only case that sets synchronizeWithConnectedDevices to true.
                return new NtpSettings(isUsingDefault: false,
                                       isUsingCustom: true,
                                       synchronizeWithConnectedDevices: true,
                                       customServerAddress: customNtp);
            }

            // Default and custom devices are mixed here, so the first custom address is returned
            // with both flags false.
            if (validResults.Any(result => result.IsUsingCustomNtp))
            {
                Log.Info("Cameras are using both default and custom NTP servers");
                var inconsistentAddress = validResults.First(result => result.IsUsingCustomNtp)
                                                      .CustomNtpAddress;
                return new NtpSettings(isUsingDefault: false,
                                       isUsingCustom: false,
                                       synchronizeWithConnectedDevices: false,
                                       customServerAddress: inconsistentAddress);
            }

            return new NtpSettings(isUsingDefault: false,
                                   isUsingCustom: false,
                                   synchronizeWithConnectedDevices: false,
                                   customServerAddress: null);
        }
    }
}
