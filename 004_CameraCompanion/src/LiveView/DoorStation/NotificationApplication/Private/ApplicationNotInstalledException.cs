/*
 * Marks the notification application as not installed, with no message or inner exception.
 */
namespace CameraCompanion.LiveView.DoorStation.NotificationApplication.Private
{
    internal class ApplicationNotInstalledException : DoorStationApplicationException
    {
        public ApplicationNotInstalledException()
        : base(null, null)
        { }
    }
}
