/*
 * Declares an async operation that applies capture mode changes to a camera.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    public interface ICaptureModeApplier
    {
        Task ApplyCaptureModeChangesAsync(Camera camera);
    }
}
