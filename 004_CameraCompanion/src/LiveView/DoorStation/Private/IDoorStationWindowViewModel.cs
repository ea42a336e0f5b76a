using Axis.UI.Mvvm;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// The call window of a door station.
    /// </summary>
    internal interface IDoorStationWindowViewModel : IWindowViewModelBase
    {
    }
}
