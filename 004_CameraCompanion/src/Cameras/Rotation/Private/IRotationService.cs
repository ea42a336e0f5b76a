/*
 * Declares an asynchronous rotation of a given camera in a chosen direction.
 */
namespace CameraCompanion.Cameras.Rotation.Private
{
    using System.Threading.Tasks;

    internal interface IRotationService
    {
        Task RotateAsync(Camera camera, RotationDirection direction);
    }
}
