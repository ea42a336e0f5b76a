using CameraCompanion.Media.Video;

namespace CameraCompanion.LiveView.Mirroring
{
    /// <summary>
    /// Service responsible for defining the current, or inactive, mirror target
    /// </summary>
    internal interface IMirrorVisualService
    {
        /// <summary>
        /// Sets the video control whose visual is mirrored; the description calls the target either
        /// current or inactive.
        /// </summary>
        void SetVideoControlToMirror(VideoControl newVideoControlToMirror);
    }
}
