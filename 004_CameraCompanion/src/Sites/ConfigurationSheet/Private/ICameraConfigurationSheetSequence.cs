/*
 * Declares one asynchronous call that gathers CameraConfigurationData for a camera and takes a
 * cancellation token.
 */
using CameraCompanion.Cameras;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal interface ICameraConfigurationSheetSequence
    {
        Task<CameraConfigurationData> GetConfigurationDataAsync(Camera camera, CancellationToken ct);
    }
}
