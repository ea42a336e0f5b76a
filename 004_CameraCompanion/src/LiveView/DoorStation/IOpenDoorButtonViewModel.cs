namespace CameraCompanion.LiveView.DoorStation
{
    using System.Windows;
    using Axis.UI.Mvvm;

    /// <summary>
    /// View model of the open door button shown over a door station's video.
    /// </summary>
    internal interface IOpenDoorButtonViewModel : IViewModelBase
    {
        /// <summary>
        /// Visible only for door stations that are online.
        /// </summary>
        Visibility ButtonVisibility { get; }

        /// <summary>
        /// Unlocks the door.
        /// </summary>
        IAsyncCommand UnlockDoorAsyncCommand { get; }
    }
}
