/*
 * Deletes the storage volume that an NVR holds for a removed camera when recordings are to be
 * removed. ShouldExecuteAsync runs only if RemoveRecordings is set and the camera's cached
 * connection info has a Tunnel. The volume cache for the tunnel's serial number must also hold a
 * volume whose MacAddress matches the camera's serial number, ignoring case. ExecuteAsync finds
 * the NVR through the NVR service and finds the volume again. It then sets the volume's recording
 * storage limit to zero and deletes the volume, returning true only if both calls succeed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Configuration.Operations.RemoveCameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class NvrStorageVolumeRemover : IRemoveCameraOperation
    {
        /// <summary>
        /// A limit of 0 is sent to SetRecordingStorageLimitAsync before the volume is deleted,
        /// which, as the name says, turns the recording limit off.
        /// </summary>
        private const long DisableRecordingLimitSize = 0;

        private readonly IDeviceConnectionInfoCache connectionInfoCache;
        private readonly INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper;
        private readonly INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper;
        private readonly INvrService nvrService;
        private readonly INvrVolumesCache nvrVolumesCache;

        public NvrStorageVolumeRemover(IDeviceConnectionInfoCache connectionInfoCache, 
            INvrStorageVolumeClientWrapper nvrStorageVolumeClientWrapper, 
            INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper, 
            INvrService nvrService, 
            INvrVolumesCache nvrVolumesCache)
        {
            this.connectionInfoCache = connectionInfoCache;
            this.nvrStorageVolumeClientWrapper = nvrStorageVolumeClientWrapper;
            this.nvrRecordingStorageClientWrapper = nvrRecordingStorageClientWrapper;
            this.nvrService = nvrService;
            this.nvrVolumesCache = nvrVolumesCache;
        }

        public OperationOrder OperationOrder => OperationOrder.RemoveStorageVolume;

        public async Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(options);

            if (!options.RemoveRecordings)
            {
                return false;
            }

            var connectionInfo = await connectionInfoCache.GetAsync(camera.SerialNumber);
            if (connectionInfo.Tunnel == null)
            {
                return false;
            }

            var volume = await TryGetVolumeAsync(camera, connectionInfo.Tunnel.SerialNumber);
            return volume != null;
        }

        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Log.Info($"Removing storage volumes for camera {camera}");

            // Here the connection info is looked up by camera.Device, not by SerialNumber as in
            // ShouldExecuteAsync. A missing Tunnel leaves nvrSerial null, and that null is passed
            // to TryGetDevice.
            var connectionInfo = await connectionInfoCache.GetAsync(camera.Device);
            var nvrSerial = connectionInfo.Tunnel?.SerialNumber;

            // When the NVR is not in the current site, no device is changed and false is returned.
            if (!nvrService.TryGetDevice(nvrSerial, out Device nvr))
            {
                Log.Warn($"Could not find the NVR {nvrSerial} in the current site.");
                return false;
            }

            var volume = await TryGetVolumeAsync(camera, nvr.SerialNumber);
            if (volume == null)
            {
                Log.Warn($"Could not find storage volume for camera {camera} on NVR {nvr}.");
                return false;
            }

            try
            {
                var disableRecordingLimitResult = await nvrRecordingStorageClientWrapper.SetRecordingStorageLimitAsync(nvr, volume.StorageId, DisableRecordingLimitSize, ct);
                // The deletion runs after the limit call even if that call returned false; the two
                // results are then combined.
                var deleteStorageVolumeResult = await nvrStorageVolumeClientWrapper.DeleteStorageVolumeAsync(nvr, volume.StorageId, ct);

                return disableRecordingLimitResult && deleteStorageVolumeResult;
            }
            catch (NvrException ex)
            {
                // Only NvrException is caught, logged and turned into false; other exceptions
                // reach the caller.
                Log.Warn($"Storage volume remover failed for {camera}. {ex}.");
            }

            return false;
        }
        
        private async Task<NvrStorageVolumeInfo> TryGetVolumeAsync(Camera camera, string nvrSerial)
        {
            var volumeInfos = await nvrVolumesCache.GetAsync(nvrSerial);
            // SingleOrDefault returns null when no volume matches, and throws when more than one
            // volume on the NVR matches the camera's serial.
            return volumeInfos.SingleOrDefault(v => string.Equals(v.MacAddress, camera.SerialNumber, StringComparison.OrdinalIgnoreCase));
        }
    }
}
