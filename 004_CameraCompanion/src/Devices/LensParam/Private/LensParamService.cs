/*
 * Reads a device's lens parameters and returns its radial distortion as a 3D vector. The device is
 * first converted to its VAPIX form, because the lens parameter client works with that form.
 * Errors from either call are not caught here.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using Axis.Vapix.LensParameters;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.LensParam.Private
{
    internal class LensParamService : ILensParamService
    {
        private readonly ILensParamClient lensParamClient;
        private readonly IToVapixDeviceConverter cameraConverter;

        public LensParamService(ILensParamClient lensParamClient, IToVapixDeviceConverter cameraConverter)
        {
            this.lensParamClient = lensParamClient;
            this.cameraConverter = cameraConverter;
        }

        public async Task<Vector3D> GetLensParamAsync(Device device, CancellationToken ct)
        {
            var vaDevice = await cameraConverter.ToVapixDeviceAsync(device);
            var param = await lensParamClient.GetLensParamAsync(vaDevice, ct);
            // Only the three radial distortion components are kept, mapped to X, Y and Z in that
            // order.
            return new Vector3D(param.RadialDistortionX, param.RadialDistortionY, param.RadialDistortionZ);
        }
    }
}
