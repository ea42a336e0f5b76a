namespace CameraCompanion.LiveView.DoorStation.Private
{
    using Axis.UI.Mvvm;

    /// <summary>
    /// Creates the command that unlocks the door of a door station.
    /// </summary>
    internal interface IOpenDoorCommandFactory
    {
        /// <summary>
        /// The command unlocking the door of the device with the serial number.
        /// </summary>
        IAsyncCommand CreateCommand(string serialNumber);
    }
}
