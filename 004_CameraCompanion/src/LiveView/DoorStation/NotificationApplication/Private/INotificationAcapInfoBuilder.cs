using CameraCompanion.Devices.Applications;

namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    /// <summary>
    /// Builds the install information of the notification add-on for a device's architecture.
    /// </summary>
    internal interface INotificationAcapInfoBuilder : IAcapInfoBuilder
    {
    }
}
