using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.MotionDetection.DetailsPane
{
    /// <summary>
    /// The details pane section showing the selected camera's motion recording settings.
    /// </summary>
    public interface IMotionSettingsControlViewModel : IViewModelBase
    {
    }
}
