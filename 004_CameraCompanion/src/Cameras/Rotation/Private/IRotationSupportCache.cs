/*
 * Answers asynchronously whether the camera with this serial number supports rotation.
 */
namespace CameraCompanion.Cameras.Rotation.Private
{
    using System.Threading.Tasks;

    internal interface IRotationSupportCache
    {
        Task<bool> HasRotationSupportAsync(string serialNumber);
    }
}
