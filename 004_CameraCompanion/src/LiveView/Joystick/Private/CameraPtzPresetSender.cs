namespace CameraCompanion.LiveView.Joystick.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using CameraCompanion.Cameras;
    using CameraCompanion.LiveView.MechanicalPtz;

    /// <summary>
    /// Moves the camera to each preset index taken from the joystick's preset buttons, in the order
    /// pressed, until the token is cancelled.
    /// </summary>
    internal class CameraPtzPresetSender : ICameraPtzPresetSender
    {
        private readonly IPtzService ptzService;

        public CameraPtzPresetSender(IPtzService ptzService)
        {
            this.ptzService = ptzService;
        }

        public async Task StartSendingGotoPresetAsync(Camera camera, IItemWaiter<int> presetIndexes, CancellationToken ct)
        {
            var ptzDevice = new PtzDevice(camera.Id, camera.SerialNumber, camera.Credentials, camera.VideoSourceIndex);
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    var presetIndex = await presetIndexes.TakeAsync();
                    try
                    {
                        await ptzService.GotoPresetAsync(ptzDevice, presetIndex, ct);
                    }
                    catch (VapixException e)
                    {
                        Log.Warn("Error when sending PTZ preset {0} to: {1}, Error: {2}", presetIndex, camera, e);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Stopped sending PTZ presets: {0}", camera);
            }
        }
    }
}
