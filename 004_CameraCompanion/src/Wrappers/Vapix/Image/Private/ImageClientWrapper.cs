/*
 * Fetches snapshot images as byte arrays through an IImageClient. It starts either from a Camera,
 * which the injected converter first resolves into a VapixVideoSource, or from a source the caller
 * already holds. Both paths build their SnapshotOptions through one shared helper, so any change
 * to the options applies to both.
 */
using Axis.Core.Contracts;
using Axis.Vapix;
using Axis.Vapix.Image;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection.Private;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Image.Private
{
    internal class ImageClientWrapper : IImageClientWrapper
    {
        private readonly IImageClient imageClient;

        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public ImageClientWrapper(IImageClient imageClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.imageClient = imageClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// The camera conversion is awaited before the options are built, so if the lookup fails no
        /// snapshot request is sent.
        /// </summary>
        public async Task<byte[]> GetSnapshotAsync(Camera camera, bool useOverview, CancellationToken ct, string resolution = null)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            var source = await toVapixDeviceConverter.ToVapixVideoSourceAsync(camera);

            var options = CreateSnapshotOptions(resolution, useOverview);

            return await imageClient.GetSnapshotAsync(source, options, ct);
        }

        /// <summary>
        /// Returns the client's task directly instead of awaiting it, because no step follows the
        /// request.
        /// </summary>
        public Task<byte[]> GetSnapshotAsync(VapixVideoSource source, bool useOverview, CancellationToken ct, string resolution = null)
        {
            Parameter.RequiresNotNull(source, nameof(source));

            var options = CreateSnapshotOptions(resolution, useOverview);

            return imageClient.GetSnapshotAsync(source, options, ct);
        }

        private static SnapshotOptions CreateSnapshotOptions(string resolution, bool useOverview) =>
            new SnapshotOptions(
                resolution,
                false,
                false,
                false,
                false,
                useOverview,
                null);
    }
}
