namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal interface IOverlayViewModel
    {
        bool IsOverlayVisible { get; set; }
    }
}
