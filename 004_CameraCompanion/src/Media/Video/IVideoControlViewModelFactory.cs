/*
 * Creates video control view models from full parameters or from a camera id, with a low-quality
 * variant that takes the id.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.Video
{
    internal interface IVideoControlViewModelFactory
    {
        IVideoControlViewModel Create(VideoControlViewModelParameters parameters);

        IVideoControlViewModel Create(CameraId cameraId);

        IVideoControlViewModel CreateWithLowQuality(CameraId cameraId);
    }
}
