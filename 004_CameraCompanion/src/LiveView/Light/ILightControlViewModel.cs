using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Light
{
    /// <summary>
    /// The LED lamp menu item of a live view tile; follows the tile's camera.
    /// </summary>
    internal interface ILightControlViewModel
    {
        Task UpdateCameraAsync(Camera updatedCamera);
    }
}
