/*
 * Reads and sets the video source of a device's video output by converting the device to the
 * client's device type and handing the call to the video output client.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.VideoOutput;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.VideoOutput.Private
{
    internal class VideoOutputService : IVideoOutputService
    {
        private readonly IVideoOutputClient videoOutputClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public VideoOutputService(IVideoOutputClient videoOutputClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.videoOutputClient = videoOutputClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<IReadOnlyList<VideoSource>> GetVideoSourcesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            // The cancellation token reaches only the client call; the conversion runs without it.
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await videoOutputClient.GetVideoSourcesAsync(vapixDevice, ct);
        }

        public async Task SetVideoSourceAsync(Device device, VideoSource source, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            // Both arguments are checked before conversion, so a null source fails without any
            // device call.
            Parameter.RequiresNotNull(source, nameof(source));
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await videoOutputClient.SetVideoSourceAsync(vapixDevice, source, ct);
        }
    }
}
