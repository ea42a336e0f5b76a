namespace CameraCompanion.LiveView.Joystick.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Core.Threading;
    using Axis.Vapix;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Ptz;
    using CameraCompanion.LiveView.MechanicalPtz;
    using JetBrains.Annotations;

    /// <summary>
    /// Sends CameraMovements PTZ represented as panSpeed, tiltSpeed and zoomSpeed.
    /// </summary>
    internal class CameraPtzMoveSender : ICameraPtzMoveSender
    {
        [NotNull] 
        private readonly IPtzService ptzService;
        [NotNull]
        private readonly IPtzCapabilitiesCache ptzCapabilitiesCache;

        /// <summary>
        /// The movement last sent to the camera; starts at zero, as the stop at the end of each
        /// run leaves it, so a run's first movement is sent only for axes that are not zero.
        /// </summary>
        [NotNull]
        private CameraMovement currentCameraMovement = new CameraMovement(0, 0, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraPtzMoveSender"/> class.
        /// </summary>
        /// <param name="ptzService">Sends PTZ move events.</param>
        /// <param name="ptzCapabilitiesCache">The PTZ capabilities cache.</param>
        public CameraPtzMoveSender(
            [NotNull] IPtzService ptzService,
            [NotNull] IPtzCapabilitiesCache ptzCapabilitiesCache)
        {
            this.ptzService = ptzService;
            this.ptzCapabilitiesCache = ptzCapabilitiesCache;
        }
        
        /// <summary>
        /// Sends movements to the camera when pan, tilt or zoom changes.
        /// </summary>
        /// <param name="camera">The PTZ camera.</param>
        /// <param name="movements">
        /// Collection of PTZ movements to be sent to the camera.
        /// </param>
        /// <param name="ct">
        /// Cancellation token to stop send movement.
        /// </param>
        /// <returns>An asynchronous task operation.</returns>
        [NotNull]
        public async Task StartSendingCameraMovementsAsync(
            [NotNull] Camera camera, 
            [NotNull] IItemWaiter<CameraMovement> movements, 
            CancellationToken ct)
        {
            try
            {
                Axis.Vapix.Ptz.PtzCapabilities ptzCapabilities = await this.ptzCapabilitiesCache.GetPtzCapabilitiesAsync(camera.Id);
                // Zoom-only cameras are still driven; nothing is sent when neither pan-tilt nor
                // zoom is supported.
                if (ptzCapabilities.IsPtzSupported || ptzCapabilities.IsZoomSupported)
                {
                    var ptzDevice = new PtzDevice(camera.Id, camera.SerialNumber, camera.Credentials, camera.VideoSourceIndex);
                    await this.SendMovementsAsync(ptzDevice, movements, ptzCapabilities.IsZoomSupported, ct);
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Stopped sending PTZ move: {0}", camera);
            }
            catch (VapixException vapixEx)
            {
                Log.Warn("Error when start sending PTZ events: {0}", vapixEx);
            }
            catch (Cameras.CameraRemovedException)
            {
                Log.Info("Camera removed: {0}", camera);
            }
        }

        private async Task SendMovementsAsync(
            PtzDevice ptzDevice, 
            IItemWaiter<CameraMovement> movements,
            bool isZoomSupported,
            CancellationToken ct)
        {
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    // The wait ends only when an item arrives or the queue's token is cancelled;
                    // the cancellation exception is caught by the caller.
                    CameraMovement movement = await movements.TakeAsync();
                    Log.Info("Send movements: Pan {0}, Tilt {1}, Zoom {2} ", movement.PanSpeed, movement.TiltSpeed, movement.ZoomSpeed);
                    await SendPtzMovementAsync(ptzDevice, movement, isZoomSupported, ct);
                    Log.Info("Finished send movements: Pan {0}, Tilt {1}, Zoom {2} ", movement.PanSpeed, movement.TiltSpeed, movement.ZoomSpeed);
                }
            }
            finally
            {
                // This always sends a stop when the loop ends, with no token, so a cancelled
                // camera is not left moving; it is not awaited.
                SendPtzMovementAsync(ptzDevice, new CameraMovement(0, 0, 0), isZoomSupported, CancellationToken.None).FailOnFaulted();
            }
        }

        private async Task SendPtzMovementAsync(
            PtzDevice ptzDevice, 
            CameraMovement cameraMovement,
            bool isZoomSupported,
            CancellationToken ct)
        {
            try
            {
                await this.StartPanTiltTaskAsync(ptzDevice, cameraMovement, ct);
                await this.StartZoomTaskAsync(ptzDevice, cameraMovement.ZoomSpeed, isZoomSupported, ct);
            }
            catch (VapixException vapixEx)
            {
                Log.Warn("Error when sending PTZ move to: {0}, Error: {1}", ptzDevice, vapixEx);
            }

            // Each sent movement, the stop too, is recorded even when sending failed, because
            // failures are logged and not rethrown.
            currentCameraMovement = cameraMovement;
        }
        
        private Task StartPanTiltTaskAsync(PtzDevice device, CameraMovement cameraMovement, CancellationToken ct)
        {
            // Only a changed pan or tilt speed is sent, so repeated identical joystick readings
            // send no extra requests.
            if (cameraMovement.PanSpeed != currentCameraMovement.PanSpeed || 
                cameraMovement.TiltSpeed != currentCameraMovement.TiltSpeed)
            {
                return this.ptzService.ContinuousPanTiltMoveAsync(device, cameraMovement.PanSpeed, cameraMovement.TiltSpeed, ct);
            }

            return TaskBuilder.FromIsCompleted();
        }

        private Task StartZoomTaskAsync(PtzDevice device, int zoomSpeed, bool isZoomSupported, CancellationToken ct)
        {
            // Zoom is sent only when zoom is allowed and its speed has changed from the last
            // movement.
            if (isZoomSupported && zoomSpeed != currentCameraMovement.ZoomSpeed)
            {
                return this.ptzService.ContinuousZoomAsync(device, zoomSpeed, ct);
            }

            return TaskBuilder.FromIsCompleted();
        }
    }
}
