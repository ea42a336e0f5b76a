using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    /// <summary>
    /// One camera in the full-screen rotation, as the sequence view model uses it.
    /// </summary>
    internal interface ISequenceItemControlViewModel
    {
        CameraId CameraId { get; }

        bool IsContextMenuOpen { get; set; }

        bool IsStretchingVideo { get; set; }
    }
}
