/*
 * Fetches a camera's lens distortion parameters. The camera's Device is converted to a
 * VapixDevice, which resolves its connection info by serial number. ILensParamClient is then
 * queried, and the three radial distortion coefficients are returned as a Vector3D in X, Y, Z
 * order. Exceptions from the client pass through unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using Axis.Vapix.LensParameters;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Private
{
    internal class LensParamService : ILensParamService
    {
        private readonly ILensParamClient lensParamClient;
        private readonly ICameraConverter cameraConverter;

        public LensParamService(
            ILensParamClient lensParamClient,
            ICameraConverter cameraConverter)
        {
            this.lensParamClient = lensParamClient;
            this.cameraConverter = cameraConverter;
        }

        public async Task<Vector3D> GetLensParamAsync(Camera camera, CancellationToken ct)
        {
            LensParam correction = await this.lensParamClient.GetLensParamAsync(this.cameraConverter.ToVapixDevice(camera.Device), ct);

            return new Vector3D(correction.RadialDistortionX, correction.RadialDistortionY,correction.RadialDistortionZ);
        }
    }
}
