/*
 * Reads a camera's current overlay settings and writes new ones to its video stream, both
 * asynchronously.
 */
namespace CameraCompanion.Media.VideoOverlay.Private
{
    using System.Threading.Tasks;

    using CameraCompanion.Cameras;

    using JetBrains.Annotations;

    [UsedImplicitly]
    internal interface IVideoStreamOverlayService
    {
        Task<OverlaySettings> GetOverlaySettingsAsync(Camera camera);

        Task SetVideoStreamOverlayAsync(Camera camera, OverlaySettings overlaySettings);
    }
}
