/*
 * Clears the external device info in a removed camera's cached device connection info.
 * ShouldExecuteAsync looks up the cached info by the camera's serial number and asks to run only
 * when that info has a Tunnel. ExecuteAsync leaves the cache alone while the camera's device still
 * has more than one camera, so the other cameras on that device keep their entry. Otherwise it
 * writes back a copy of the cached info with the external device info set to null.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations.RemoveCameras;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class GatewayConfigurationRemover : IRemoveCameraOperation
    {
        private readonly IDeviceConnectionInfoCache connectionInfoCache;
        private readonly ICameraService cameraService;

        public GatewayConfigurationRemover(IDeviceConnectionInfoCache connectionInfoCache, ICameraService cameraService)
        {
            this.connectionInfoCache = connectionInfoCache;
            this.cameraService = cameraService;
        }

        public OperationOrder OperationOrder => OperationOrder.RemoveGatewayConfiguration;

        public async Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(camera);

            var deviceConnectionInfo = await connectionInfoCache.GetAsync(camera.SerialNumber).ConfigureAwait(false);
            return deviceConnectionInfo.Tunnel != null;
        }

        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(camera);
            Axis.Core.Logging.Log.Info($"Removing gateway configuration for camera {camera}");

            // Example: with two cameras on the device the count is 2, so this returns true without
            // touching the cache; with a count of one the entry is cleared below.
            if (cameraService.GetCamerasForDevice(camera.Id).Count > 1)
            {
                return true;
            }

            var deviceConnectionInfo = await connectionInfoCache.GetAsync(camera.SerialNumber).ConfigureAwait(false);
            // Only the fourth argument carries a value (null for the external device info); the
            // other three are passed as default With values.
            connectionInfoCache.AddOrUpdate(deviceConnectionInfo.With(
                default(Axis.Core.With<string>),
                default(Axis.Core.With<CameraCompanion.SecurityMode.SecurityModeInfo>),
                default(Axis.Core.With<string>),
                new Axis.Core.With<IExternalDeviceInfo>(null)));
            return true;
        }
    }
}
