using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Ptz;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.LiveView.MechanicalPtz.Private
{
    /// <summary>
    /// Sends the PTZ commands of live view, the joystick and the image settings to the video source a
    /// <see cref="PtzDevice"/> names, through the PTZ client.
    /// </summary>
    internal class PtzService : IPtzService
    {
        private readonly IPtzClient ptzClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public PtzService(IPtzClient ptzClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.ptzClient = ptzClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task CenterAsync(PtzDevice device, PtzCenterCoordinates centerCoordinates)
            => await ptzClient.CenterAsync(await ToVideoSourceAsync(device), centerCoordinates);

        public async Task MoveAsync(PtzDevice device, PtzDirection direction)
            => await ptzClient.MoveAsync(await ToVideoSourceAsync(device), direction);

        public async Task ContinuousPanTiltMoveAsync(PtzDevice device, int panSpeed, int tiltSpeed, CancellationToken ct)
            => await ptzClient.ContinuousPanTiltMoveAsync(await ToVideoSourceAsync(device), panSpeed, tiltSpeed, ct);

        public async Task ZoomAsync(PtzDevice device, int steps)
            => await ptzClient.ZoomAsync(await ToVideoSourceAsync(device), steps);

        public async Task ContinuousZoomAsync(PtzDevice device, int zoomSpeed, CancellationToken ct)
            => await ptzClient.ContinuousZoomAsync(await ToVideoSourceAsync(device), zoomSpeed, ct);

        public async Task<IList<string>> GetPresetNamesAsync(PtzDevice device)
            => await ptzClient.GetPresetNamesAsync(await ToVideoSourceAsync(device));

        public async Task GotoPresetAsync(PtzDevice device, string presetName)
            => await ptzClient.GotoPresetAsync(await ToVideoSourceAsync(device), presetName);

        public async Task GotoPresetAsync(PtzDevice device, int presetIndex, CancellationToken ct)
            => await ptzClient.GotoPresetAsync(await ToVideoSourceAsync(device), presetIndex, ct);

        /// <summary>
        /// PTZ image settings (zoom, focus) are ptz.cgi arguments of the camera's video source.
        /// </summary>
        public async Task SetParametersAsync(Camera camera, NameValueCollection parameters, CancellationToken ct)
            => await ptzClient.SendArgumentsAsync(await toVapixDeviceConverter.ToVapixVideoSourceAsync(camera.Device, camera.VideoSourceIndex), parameters, ct);

        private Task<VapixVideoSource> ToVideoSourceAsync(PtzDevice device)
            => toVapixDeviceConverter.ToVapixVideoSourceAsync(new Device(device.SerialNumber, device.Credentials), device.VideoSourceIndex);
    }
}
