/*
 * Sets each physical device's clock from the local time source. SyncAllDevicesAsync passes one
 * camera per serial number to SetTimeInDeviceAsync and runs them all concurrently. Each device
 * gets its time zone and DST parameters, has its sync source set to None, receives the current UTC
 * time, and is then set back to NTP. After that, every camera entry is reconfigured to restart
 * recordings. Each failed or cancelled device result is expanded to all cameras with that serial
 * number. VAPIX and cancellation errors become per-device results, while any other exception
 * propagates.
 */
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.OS;
using Common.SystemServices;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Parameters.Time;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class TimeSyncService : ITimeSyncService
    {
        /// <summary>
        /// Sent before the date and time are written.
        /// </summary>
        private static readonly NameValueCollection ManualTimeParameters = new NameValueCollection
        {
            { Time.SyncSource, "None" }
        };
        /// <summary>
        /// Sent after the date and time are written, so the device's final sync source is NTP.
        /// </summary>
        private static readonly NameValueCollection NtpTimeParameters = new NameValueCollection
        {
            { Time.SyncSource, "NTP" }
        };

        private readonly ICameraService cameraService;
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IDateTimeService dateTimeService;
        private readonly ITimeSource timeSource;
        private readonly IConfigurationService configurationService;
        private readonly ITimeSettingsRegistryReader timeSettingsRegistryReader;
        private readonly IRestartRecordingsOperation restartRecordingsOperation;
        private readonly IPosixTimeConverter posixTimeConverter;

        public TimeSyncService(ICameraService cameraService, IParamClientWrapper paramClientWrapper, IDateTimeService dateTimeService, 
            ITimeSource timeSource, IConfigurationService configurationService, ITimeSettingsRegistryReader timeSettingsRegistryReader,
            IRestartRecordingsOperation restartRecordingsOperation, IPosixTimeConverter posixTimeConverter)
        {
            this.cameraService = cameraService;
            this.dateTimeService = dateTimeService;
            this.paramClientWrapper = paramClientWrapper;
            this.timeSource = timeSource;
            this.configurationService = configurationService;
            this.timeSettingsRegistryReader = timeSettingsRegistryReader;
            this.restartRecordingsOperation = restartRecordingsOperation;
            this.posixTimeConverter = posixTimeConverter;
        }

        public async Task<TimeSyncResult> SyncAllDevicesAsync(CancellationToken ct)
        {
            Log.Info("Synchronizing device times.");
            var cameras = cameraService.Cameras;
            // Cameras sharing a serial number are written to only once. All devices are updated
            // concurrently.
            IEnumerable<DeviceTimeSyncResult> results = await Task.WhenAll(
                cameras.Distinct((cam1, cam2) => cam1.SerialNumber == cam2.SerialNumber).Select(device => SetTimeInDeviceAsync(device, ct)));
            Log.Info("Done setting time - restart recordings");
            // This uses the full camera list rather than the distinct one, and it runs even when
            // some devices failed. The cancellation token is not passed to it.
            await RestartRecordingsAsync(cameras);
            Log.Info("Recordings restarted");
            return GetTimeSyncResult(results);
        }

        private async Task RestartRecordingsAsync(IReadOnlyCollection<Camera> cameras)
        {
            var tasks = new List<Task>();
            foreach (var c in cameras)
            {
                tasks.Add(configurationService.ConfigureCameraAsync(c, Actions.DoNothing, restartRecordingsOperation));
            }
            await Task.WhenAll(tasks);
        }

        private TimeSyncResult GetTimeSyncResult(IEnumerable<DeviceTimeSyncResult> results)
        {
            var cameraResults = new List<DeviceTimeSyncResult>();
            // Ok results are dropped, so an empty list means every device succeeded. For example,
            // a failed device with two camera entries produces two Failed entries.
            foreach (var result in results.Where(res => res.Result != SyncResult.Ok))
            {
                cameraResults.AddRange(cameraService.GetCamerasForDevice(result.Camera.SerialNumber)
                    .Select(camera => new DeviceTimeSyncResult(camera, result.Result)));
            }

            return new TimeSyncResult(cameraResults);
        }

        private async Task<DeviceTimeSyncResult> SetTimeInDeviceAsync(Camera camera, CancellationToken ct)
        {
            Device device = camera.Device;
            // The steps run in order, and if one throws, the later steps for that device are
            // skipped.
            try
            {
                // This step always uses CancellationToken.None, so ct is not applied to it.
                await SetTimeZoneAndDtsAsync(device);

                await paramClientWrapper.SetParametersAsync(device, ManualTimeParameters, ct);
                
                // The UTC time is read here for each device, so every device gets the time at the
                // moment it is written.
                await dateTimeService.SetDateTimeAsync(device, ProductType.Camera, timeSource.GetUtcTime(), ct, false);

                await paramClientWrapper.SetParametersAsync(device, NtpTimeParameters, ct);
            }
            catch (VapixException)
            {
                // Only VapixException is mapped to Failed; other exception types escape through
                // Task.WhenAll.
                Log.Warn("Synchronizing failed for {0}.", device.SerialNumber);
                return new DeviceTimeSyncResult(camera, SyncResult.Failed);
            }
            catch (OperationCanceledException)
            {
                Log.Warn("Synchronizing was canceled for {0}.", device.SerialNumber);
                return new DeviceTimeSyncResult(camera, SyncResult.Canceled);
            }
            return new DeviceTimeSyncResult(camera, SyncResult.Ok);
        }

        private Task SetTimeZoneAndDtsAsync(Device device)
        {
            var nameValueCollection = new NameValueCollection();
            // Both conditions must hold. A zone without daylight saving time gets "no" even when
            // the reader reports automatic adjustment as enabled.
            if (timeSettingsRegistryReader.IsAutomaticallyAdjustClockForDstEnabled() && timeSource.LocalTimeZoneInfo.SupportsDaylightSavingTime)
            {
                Log.Info($"Enable automatically adjust clock for DTS for {device}.");
                nameValueCollection.Add(Time.DST.Enabled, "yes");
            }
            else
            {
                Log.Info($"Disable automatically adjust clock for DTS for device: {device}.");
                nameValueCollection.Add(Time.DST.Enabled, "no");
            }

            // The POSIX string depends on the local zone and on the current UTC time.
            var posixString = posixTimeConverter.CreatePosixString(timeSource.LocalTimeZoneInfo, timeSource.GetUtcTime());
            nameValueCollection.Add(Time.POSIXTimeZone, posixString);
            Log.Info($"Set time zone for device: {device}.");
            // The DST flag and the time zone go to the device in one call.
            return paramClientWrapper.SetParametersAsync(device, nameValueCollection, CancellationToken.None);
        }
    }
}
