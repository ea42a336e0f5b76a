/*
 * Video control view-model that also carries settable video height and width.
 */
using CameraCompanion.Media.Video;

namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    internal interface IVmdVideoControlViewModel : IVideoControlViewModel
    {
        double VideoHeight { get; set; }

        double VideoWidth { get; set; }
    }
}
