/*
 * Removes a camera from the camera service as one step of camera removal, ordered among the other
 * removal operations by its OperationOrder value. It always asks to run. ExecuteAsync returns true
 * when the service removes the camera, and false when the service throws
 * InvalidOperationException, which it logs as the camera not existing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations.RemoveCameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class CameraRemover : IRemoveCameraOperation
    {
        private readonly ICameraService cameraService;

        public CameraRemover(ICameraService cameraService)
        {
            this.cameraService = cameraService;
        }

        public OperationOrder OperationOrder => OperationOrder.RemoveCamera;

        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            return Task.FromResult(true);
        }

        public Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Axis.Core.Contracts.Parameter.RequiresNotNull(camera);
            Axis.Core.Logging.Log.Info("Removing camera: " + camera);
            
            try
            {
                // Only InvalidOperationException is caught; any other exception from Remove
                // reaches the caller.
                cameraService.Remove(camera.Id);
                return Task.FromResult(true);
            }
            catch (InvalidOperationException ex)
            {
                Axis.Core.Logging.Log.Warn("Error when removing camera. The camera does not exist. {0}", ex);
                return Task.FromResult(false);
            }
        }
    }
}
