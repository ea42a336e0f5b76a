/*
 * Declares publishing of a call state for a device identified by serial number.
 */
using CameraCompanion.LiveView.DoorStation;

namespace CameraCompanion.Metadata.CallStateNotification
{
    internal interface ICallStatePublisher
    {
        void Publish(string serialNumber, CallState callState);
    }
}
