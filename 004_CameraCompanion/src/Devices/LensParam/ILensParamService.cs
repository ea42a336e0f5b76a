using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;

namespace CameraCompanion.Devices.LensParam
{
    public interface ILensParamService
    {
        /// <summary>
        /// Returns the device's lens parameters as a three-component vector.
        /// </summary>
        Task<Vector3D> GetLensParamAsync(Device device, CancellationToken ct);
    }
}
