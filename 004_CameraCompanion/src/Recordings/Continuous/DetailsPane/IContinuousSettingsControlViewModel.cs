using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Continuous.DetailsPane
{
    /// <summary>
    /// The details pane section showing the selected camera's continuous recording settings.
    /// </summary>
    public interface IContinuousSettingsControlViewModel : IViewModelBase
    {
    }
}
