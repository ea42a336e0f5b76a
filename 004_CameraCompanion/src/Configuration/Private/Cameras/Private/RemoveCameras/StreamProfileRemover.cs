/*
 * Removes the stream profiles that belong to a camera from the devices they live on, as one
 * camera-removal step. ShouldExecuteAsync applies the same rule as the action-rule step: it runs
 * when the recorded-video provider differs from the camera, and otherwise only when recordings are
 * to be removed. ExecuteAsync reads cached profile sets, each tied to an OnDevice. If the camera's
 * device connection has a tunnel, only the set on the camera's own device is removed; otherwise
 * every set is removed concurrently. Exceptions for which IsNotFatal holds are logged and turn the
 * result into false.
 */
using System;
using System.Linq;
using System.Threading;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Reactive;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Caching.CacheService;
    using CameraCompanion.Configuration.Operations.RemoveCameras;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Recordings.RecordedVideoProvider;

    /// <summary>
    /// A remover class that removes stream profiles.
    /// </summary>
    internal class StreamProfileRemover : IRemoveCameraOperation
    {
        private readonly IStreamProfilesCacheService streamProfilesCacheService;

        private readonly IStreamProfileService streamProfileService;

        private readonly IRecordedVideoProviderService recordedVideoProviderService;

        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamProfileRemover"/> class.
        /// </summary>
        /// <param name="recordedVideoProviderService">The recorded video provider service.</param>
        /// <param name="streamProfilesCacheService">The stream profiles cache service.</param>
        /// <param name="streamProfileService">The stream profile service.</param>
        /// <param name="deviceConnectionInfoCache">The device connection info cache.</param>
        public StreamProfileRemover(
            IRecordedVideoProviderService recordedVideoProviderService,
            IStreamProfilesCacheService streamProfilesCacheService,
            IStreamProfileService streamProfileService,
            IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.recordedVideoProviderService = recordedVideoProviderService;
            this.streamProfilesCacheService = streamProfilesCacheService;
            this.streamProfileService = streamProfileService;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        /// <inheritdoc />
        public OperationOrder OperationOrder => OperationOrder.RemoveStreamProfiles;

        /// <inheritdoc />
        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(options, nameof(options));

            // A provider value that differs from the camera's serial number means recordings live
            // elsewhere, so profiles are removed regardless of the options.
            if (this.recordedVideoProviderService.Get(camera.SerialNumber) != camera.SerialNumber)
            {
                return Task.FromResult(true);
            }

            return Task.FromResult(options.RemoveRecordings);
        }

        /// <inheritdoc />
        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Log.Info($"Removing stream profiles for camera {camera}");

            try
            {
                // Profile sets come from the cache, keyed by the camera's serial number, and each
                // set names the device it was created on.
                var cameraStreamProfiles =
                    await this.streamProfilesCacheService.GetStreamProfilesAsync(camera.SerialNumber);

                // The connection counts as tunnelled when the cached connection info for the
                // camera's device has a non-null Tunnel.
                var isTunnel = (await this.deviceConnectionInfoCache.GetAsync(camera.Device)).Tunnel != null;
                if (isTunnel)
                {
                    // SingleOrDefault throws if more than one set is on the camera's device. If
                    // none is there it gives null and nothing is removed.
                    var tunnellsdec = cameraStreamProfiles.SingleOrDefault(p => p.OnDevice.Equals(camera.Device));
                    if (tunnellsdec != null)
                    {
                        await this.streamProfileService.RemoveStreamProfilesAsync(
                            tunnellsdec.OnDevice,
                            tunnellsdec.StreamProfiles,
                            ct);
                    }

                    // On the tunnel path, sets on other devices are left in place and the step
                    // reports success.
                    return true;
                }

                // Profiles held on the camera and on one recorder lead to two concurrent removal
                // calls, one per device.
                await Task.WhenAll(cameraStreamProfiles.Select(d =>
                    this.streamProfileService.RemoveStreamProfilesAsync(d.OnDevice, d.StreamProfiles, ct)));
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                // Only in this step does a handled failure return false instead of true or an
                // exception, so the caller can see that profiles may remain.
                Log.Warn($"Could not remove stream profiles for camera {camera}. Exception: {e}.");
                return false;
            }

            return true;
        }
    }
}
