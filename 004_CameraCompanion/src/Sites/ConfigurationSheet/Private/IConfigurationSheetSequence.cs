/*
 * Gathers a camera's configuration data asynchronously for the configuration sheet; the call can
 * be cancelled.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using CameraCompanion.Cameras;

    internal interface IConfigurationSheetSequence
    {
        Task<CameraConfigurationData> GetCameraConfigurationDataAsync(Camera camera, CancellationToken ct);
    }
}
