/*
 * Contract for reading a camera's lens parameters as a WPF Media3D Vector3D, cancellable through
 * the token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using System.Windows.Media.Media3D;

namespace CameraCompanion.Devices
{
    public interface ILensParamService
    {
        Task<Vector3D> GetLensParamAsync(Camera camera, CancellationToken ct);
    }
}
