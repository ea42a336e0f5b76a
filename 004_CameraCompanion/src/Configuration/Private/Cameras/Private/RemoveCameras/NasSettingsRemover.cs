/*
 * Deletes a removed camera's entry from its network-attached storage when the removal options ask
 * to remove recordings. ExecuteAsync reads the camera's network share from the share cache by
 * serial number, and does nothing when no share is cached. Otherwise it builds a CameraNasInfo
 * from the serial, the NAS credentials in the options, and the share's name and address, and asks
 * the NAS service to delete the camera. A failed delete is only logged, and every path that does
 * not throw returns true, so removal goes on.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations.RemoveCameras;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.ListShares;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class NasSettingsRemover : IRemoveCameraOperation
    {
        private readonly INetworkShareCache networkShareCache;
        private readonly INasService nasService;

        public NasSettingsRemover(INetworkShareCache networkShareCache, INasService nasService)
        {
            this.networkShareCache = networkShareCache;
            this.nasService = nasService;
        }

        public OperationOrder OperationOrder => OperationOrder.RemoveNasSettings;

        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            return Task.FromResult(options.RemoveRecordings);
        }

        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(options);
            Log.Info($"Removing NAS settings for camera {camera}");

            var networkSharePath = await networkShareCache.GetNetworkShareAsync(camera.SerialNumber);
            if (networkSharePath != null)
            {
                // The credentials come from the removal options, not from the cached share.
                var cameraNasInfo = CreateCameraNasInfo(camera, options.NasCredentials, networkSharePath);
                var deleted = await nasService.DeleteCameraFromNasAsync(cameraNasInfo, ct);
                if (!deleted)
                {
                    Log.Warn($"Could not delete camera {camera} from NAS.");
                }
            }

            return true;
        }

        private static CameraNasInfo CreateCameraNasInfo(Camera camera, NetworkCredential nasCredentials, NetworkShareInfo networkSharePath)
        {
            // The cached share holds the host and the share name apart (its Path is the share
            // parameter, without the host), as the NAS service takes them.
            return new CameraNasInfo(camera.SerialNumber, nasCredentials, networkSharePath.ShareName, networkSharePath.Address);
        }
    }
}
