/*
 * Reads and sets NTP on NVR devices through the NVR NTP service. Setting first reads the NVR's
 * current config, writes only when the custom address differs, and returns a result listing the
 * devices that failed. Getting queries every known NVR concurrently and drops those whose read
 * failed. Non-fatal exceptions are caught and logged in the try helpers, so callers see error
 * lists or missing entries rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Ntp;

namespace CameraCompanion.Devices.TimeSettings.Private.Ntp
{
    internal class NvrNtpConfigurationService : INvrNtpConfigurationService
    {
        private readonly INvrNtpService nvrNtpService;
        private readonly INvrService nvrService;

        public NvrNtpConfigurationService(INvrNtpService nvrNtpService, INvrService nvrService)
        {
            this.nvrNtpService = nvrNtpService;
            this.nvrService = nvrService;
        }

        /// <summary>
        /// Both arguments must be non-null.
        /// </summary>
        public async Task<NtpOperationResult> SetNtpServerAsync(Device nvrDevice, string ntpAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNull(ntpAddress, nameof(ntpAddress));

            Log.Info($"Setting NTP server to: {ntpAddress} for {nvrDevice}");
            return await SetNtpOnNvrAsync(nvrDevice, ntpAddress, ct);
        }

        public async Task<IEnumerable<DeviceNtpConfig>> GetNtpSettingsAsync(CancellationToken ct)
        {
            Log.Info("Getting NTP settings");
            // Each device's read catches its own non-fatal exceptions, so WhenAll does not fault
            // for those failures. The results keep device order.
            var results = await Task.WhenAll(
                nvrService.Devices.Select(async d => await TryGetNtpServerAsync(d, ct)));

            // Failed reads carry a null config and are filtered out, so the sequence can be
            // shorter than the device list.
            return results.Where(c => c.Success).Select(c => c.Config);
        }

        /// <summary>
        /// There are three outcomes. If the read succeeds and the address differs, the new address
        /// is written, and the device is listed only if the write fails. If the read succeeds with
        /// an equal address, nothing is written and the list is empty. If the read fails, the
        /// device is listed without any write attempt. Example: current custom address A with A
        /// requested gives an empty list.
        /// </summary>
        private async Task<NtpOperationResult> SetNtpOnNvrAsync(Device device, string ntpAddress, CancellationToken ct)
        {
            var devicesWithError = new List<Device>();

            var getNtpServerResult = await TryGetNtpServerAsync(device, ct);

            // The comparison is against CustomNtpAddress only, using exact, case-sensitive string
            // equality.
            if (getNtpServerResult.Success && getNtpServerResult.Config.CustomNtpAddress != ntpAddress)
            {
                bool success = await TrySetNtpServerAsync(device, ntpAddress, ct);
                if (!success)
                {
                    Log.Info($"Could not set NTP address {ntpAddress} to {device}");
                    devicesWithError.Add(device);
                }
            }
            else if (getNtpServerResult.Success)
            {
                Log.Info("NTP address already set to specified address. No update needed.");
                return new NtpOperationResult(devicesWithError);
            }
            else
            {
                devicesWithError.Add(device);
            }

            return new NtpOperationResult(devicesWithError);
        }

        /// <summary>
        /// Failure returns (false, null). Fatal exceptions are not caught by the IsNotFatal filter
        /// and propagate.
        /// </summary>
        private async Task<(bool Success, DeviceNtpConfig Config)> TryGetNtpServerAsync(Device device, CancellationToken ct)
        {
            try
            {
                Log.Debug($"Getting NTP address for NVR {device.SerialNumber}.");
                var ntpServerResult = await nvrNtpService.GetNtpConfigurationAsync(device, ct);
                // The config is built straight from the NVR's default flag, custom flag and
                // address.
                var config = new DeviceNtpConfig(ntpServerResult.IsUsingDefaultNtp, ntpServerResult.IsUsingCustomNtp, ntpServerResult.NtpAddress);
                Log.Debug($"NTP address for NVR {device.SerialNumber} is {ntpServerResult.NtpAddress}.");
                return (true, config);
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"Failed to get NTP for NVR {device.SerialNumber}. Exception: {e}.");
                return (false, null);
            }
        }

        /// <summary>
        /// Returns false on any non-fatal exception from the set call, after logging it.
        /// </summary>
        private async Task<bool> TrySetNtpServerAsync(Device device, string ntpAddress, CancellationToken ct)
        {
            try
            {
                Log.Info($"Setting NTP address for NVR {device.SerialNumber} to {ntpAddress}.");
                await nvrNtpService.SetNtpServerAsync(device, ntpAddress, ct);
                return true;
            }
            catch (Exception exception) when (exception.IsNotFatal())
            {
                Log.Warn($"Failed to set NTP for NVR {device.SerialNumber} to {ntpAddress}. Exception: {exception}.");
                return false;
            }
        }
    }
}
