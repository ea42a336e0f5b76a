using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration.Operations.Private
{
    /// <summary>
    /// The part of ConfigurationService that runs the operations: it takes the per-camera (or
    /// per-device) lock, skips subjects that left the site while waiting, and on failure tracks
    /// and reports the error and calls the caller's error action.
    /// </summary>
    internal partial class ConfigurationService
    {
        private async Task<bool> ConfigureAsync<T>(Camera camera, T subject, Action<IEnumerable<Camera>> onConfigurationErrorAction,
                                                   IEnumerable<IOperation<T>> operations)
        {
            using (await configurationLocker.LockAsync(GetKey(camera.Id)))
            {
                if (!IsStillInSite(camera.Id))
                {
                    Log.Info($"Camera {camera} left the site before it was configured.");
                    return false;
                }

                try
                {
                    await RunConfigureOperationsAsync(camera.Id, camera.SerialNumber, subject, false, operations);
                    return true;
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Error($"Configuration of camera {camera} failed: {e}");
                    await TrackErrorAsync(camera, e);
                    await ReportCameraErrorAsync(new[] { camera }, e);
                    if (IsStillInSite(camera.Id))
                    {
                        onConfigurationErrorAction?.Invoke(new[] { camera });
                    }

                    return false;
                }
            }
        }

        private async Task<bool> ConfigureAsync(string serialNumber, Action<Device> onConfigurationErrorAction,
                                                IEnumerable<IDeviceOperation> operations)
        {
            using (await configurationLocker.LockAsync(GetKeys(serialNumber)))
            {
                if (!IsStillInSite(serialNumber))
                {
                    Log.Info($"Device {serialNumber} left the site before it was configured.");
                    return false;
                }

                // A non-camera device has no cameras: its run carries CameraId.None.
                IReadOnlyCollection<Camera> cameras = cameraService.GetCamerasForDevice(serialNumber);
                Device device = cameraService.TryGetDevice(serialNumber) ?? deviceFactory.Create(serialNumber);
                CameraId cameraId = cameras.FirstOrDefault()?.Id ?? CameraId.None;
                try
                {
                    await RunConfigureOperationsAsync(cameraId, serialNumber, device, true, operations);
                    return true;
                }
                catch (Exception e) when (e.IsNotFatal())
                {
                    Log.Error($"Configuration of device {serialNumber} failed: {e}");
                    foreach (Camera camera in cameras)
                    {
                        await TrackErrorAsync(camera, e);
                    }

                    await ReportCameraErrorAsync(cameras, e);
                    if (IsStillInSite(serialNumber))
                    {
                        onConfigurationErrorAction?.Invoke(device);
                    }

                    return false;
                }
            }
        }
    }
}
