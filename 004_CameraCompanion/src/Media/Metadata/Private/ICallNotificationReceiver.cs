/*
 * Declares how a call state change is reported for a device identified by its serial number.
 */
using CameraCompanion.LiveView.DoorStation;

namespace CameraCompanion.Media.Metadata.Private
{
    internal interface ICallNotificationReceiver
    {
        void NotifyCallStateChanged(string serialNumber, CallState callState);
    }
}
