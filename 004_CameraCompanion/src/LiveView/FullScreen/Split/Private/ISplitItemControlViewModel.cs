using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    /// <summary>
    /// One tile of the full-screen split, as the split view model uses it.
    /// </summary>
    internal interface ISplitItemControlViewModel
    {
        Camera Camera { get; }

        bool IsStretchingVideo { get; set; }
    }
}
