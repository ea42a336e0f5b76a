/*
 * Implements two steps of removing a camera, each behind the same remove-operation interface:
 * OperationOrder gives its place in the sequence, ShouldExecuteAsync decides from the options and
 * cached device data whether it applies, and ExecuteAsync does the work and reports whether it
 * completed. The share remover applies only when recordings are being removed and a share is
 * cached for the camera's serial number. It then lists shares from the device and, for the first
 * one found that is bound to a disk, unmounts, unbinds and removes it in that order. The
 * recordings stopper applies only when recordings are to be stopped but not removed, so for any
 * one set of options at most one of the two runs. It disables the camera's continuous and motion
 * or custom record actions.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.Operations.RemoveCameras;
    using CameraCompanion.Devices.Storage.NetworkStorage;
    using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
    using CameraCompanion.Recordings.ActionRules;
    using CameraCompanion.Wrappers.Vapix.Disks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Shares;
    using global::Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using static Axis.Core.Contracts.Parameter;

    /// <summary>
    /// Operation to remove all network shares on the specified camera.
    /// </summary>
    internal class NetworkShareRemover : IRemoveCameraOperation
    {
        /// <summary>
        /// Used only to unmount the share's disk.
        /// </summary>
        private readonly IDiskClientWrapper diskClientWrapper;
        private readonly INetworkShareService networkShareService;
        /// <summary>
        /// Consulted only in ShouldExecuteAsync, while ExecuteAsync asks the device itself, so the
        /// two can disagree; that case ends in the "no share found" path.
        /// </summary>
        private readonly INetworkShareCache networkShareCache;

        public NetworkShareRemover(IDiskClientWrapper diskClientWrapper, 
            INetworkShareService networkShareService, 
            INetworkShareCache networkShareCache)
        {
            this.diskClientWrapper = diskClientWrapper;
            this.networkShareService = networkShareService;
            this.networkShareCache = networkShareCache;
        }

        /// <summary>
        /// RemoveCameraService sorts the selected operations by this value before running them.
        /// </summary>
        public OperationOrder OperationOrder => OperationOrder.RemoveNetworkShare;

        public async Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            RequiresNotNull(camera);
            RequiresNotNull(options);

            // When recordings are kept, the share must stay in place, so this operation is not
            // selected at all.
            if (!options.RemoveRecordings)
            {
                return false;
            }

            return await this.networkShareCache.GetNetworkShareAsync(camera.SerialNumber) != null;
        }

        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            RequiresNotNull(camera);
            RequiresNotNull(options);

            Log.Info($"Removing network share for {camera}.");

            // Fetch all network shares on the camera
            IEnumerable<NetworkShare> sharesOnCamera;
            // Any non-fatal failure to list shares is treated like an empty list. The false return
            // makes the overall removal result false.
            try
            {
                sharesOnCamera = await this.networkShareService.ListNetworkSharesAsync(camera.Device, ct);
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn($"{nameof(NetworkShareRemover)}: No network share found for camera {camera}.");
                return false;
            }

            // Get the first network share since no camera can have more than one network share bound
            var networkShareOnCamera = sharesOnCamera.FirstOrDefault();

            // An empty list from the device ends here with false.
            if (networkShareOnCamera == null)
            {
                Log.Warn($"{nameof(NetworkShareRemover)}: No network share found for camera {camera}.");
                return false;
            }

            // A null DiskId means the share is not bound to a disk, so there is nothing to
            // unmount, unbind or remove, and the step still counts as a success.
            if (networkShareOnCamera.DiskId != null)
            {
                // A failed unmount is swallowed and the unbind still runs. Exceptions from unbind
                // or remove propagate, and RemoveCameraService catches the non-fatal ones and
                // marks this operation as failed.
                await this.TryUnmountNetworkShareAsync(camera, networkShareOnCamera, ct);
                await this.UnbindNetworkShareAsync(camera, networkShareOnCamera, ct);
                await this.RemoveNetworkShareAsync(camera, networkShareOnCamera, ct);
            }
            else
            {
                Log.Warn($"Network share {networkShareOnCamera.Path} on {camera} is already unbound.");
            }

            return true;
        }

        private async Task TryUnmountNetworkShareAsync(Camera cameraToRemove, NetworkShare networkShare, CancellationToken ct)
        {
            Log.Info($"Unmounting network share on {cameraToRemove}.");
            // Only a protocol exception is caught here; any other exception escapes and skips the
            // unbind and remove steps.
            try
            {
                await this.diskClientWrapper.UnmountDiskAsync(cameraToRemove.Device, networkShare.DiskId, ct);
            }
            catch (VapixProtocolException)
            {
                Log.Info($"Failed to unmount share on {cameraToRemove}.");
            }
        }

        private Task UnbindNetworkShareAsync(Camera cameraToRemove, NetworkShare networkShare, CancellationToken ct)
        {
            Log.Info($"Unbinding network share on {cameraToRemove}.");
            // The task is returned without being awaited, so any failure surfaces at the await in
            // ExecuteAsync.
            return this.networkShareService.UnbindNetworkShareAsync(cameraToRemove.Device, networkShare.ShareId, ct);
        }

        private Task RemoveNetworkShareAsync(Camera cameraToRemove, NetworkShare networkShare, CancellationToken ct)
        {
            Log.Info($"Removing network share on {cameraToRemove}.");
            // Removal uses the same ShareId as the unbind and runs only after the unbind task has
            // completed.
            return this.networkShareService.RemoveNetworkShareAsync(cameraToRemove.Device, networkShare.ShareId, ct);
        }
    }

    /// <summary>
    /// Operation to stop the recordings on the specified camera if it hasn't been deleted.
    /// </summary>
    internal class RecordingsStopper : IRemoveCameraOperation
    {
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly Devices.DeviceConnection.IDeviceConnectionInfoCache connectionInfoCache;
        private readonly Devices.Cache.IDeviceCapabilitiesCache deviceCapabilitiesCache;

        public RecordingsStopper(IRecordConfigurationService recordConfigurationService, 
                                 Devices.DeviceConnection.IDeviceConnectionInfoCache connectionInfoCache,
                                 Devices.Cache.IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.recordConfigurationService = recordConfigurationService;
            this.connectionInfoCache = connectionInfoCache;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }

        /// <summary>
        /// Sorted with the other selected operations by RemoveCameraService.
        /// </summary>
        public OperationOrder OperationOrder => OperationOrder.StopRecordings;

        public async Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            RequiresNotNull(camera);
            RequiresNotNull(options);

            var connectionInfo = await this.connectionInfoCache.GetAsync(camera.Device);

            // A camera reached through a tunnel is never stopped here, whatever the options say.
            if (connectionInfo.Tunnel != null)
            {
                return false;
            }

            // For example, StopRecordings true with RemoveRecordings false selects this step,
            // while RemoveRecordings true always excludes it, because the share remover handles
            // that case.
            return options.StopRecordings && !options.RemoveRecordings;
        }

        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            RequiresNotNull(camera);

            Log.Info($"Stopping recordings for camera {camera}.");

            // The actions are materialised once so the two FirstOrDefault scans below read the
            // same list.
            var actions = (await this.recordConfigurationService.GetCameraRecordConfigurationAsync(camera, CancellationToken.None)).ToReadOnlyList();

            var continuousRecordingAction = actions.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);

            var motionRecordingAction = actions.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());

            // Both actions must exist. If, say, only a continuous action is configured, nothing is
            // changed and the step still reports success.
            if (motionRecordingAction == null || continuousRecordingAction == null)
            {
                Log.Info($"Deactivation ignored on {camera}.");
                return true;
            }

            // Each action is converted into a disabled version of its own configuration, so the
            // other settings carry over.
            var disabledContinuousConfig = Configuration.ConfigurationTasks.Private.Convert.ToDisabledConfiguration(continuousRecordingAction);
            var disabledMotionConfig = Configuration.ConfigurationTasks.Private.Convert.ToDisabledConfiguration(motionRecordingAction);

            // The capabilities are looked up once by serial number and used for both writes. The
            // continuous action is disabled first, then the motion one.
            var deviceCapabilities = await this.deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);
            await this.recordConfigurationService.SetCameraRecordConfigurationAsync(camera, disabledContinuousConfig, deviceCapabilities, false);
            await this.recordConfigurationService.SetCameraRecordConfigurationAsync(camera, disabledMotionConfig, deviceCapabilities, false);

            return true;
        }
    }
}
