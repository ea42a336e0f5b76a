/*
 * Immutable record of one device's new call state, created by the call mediator for each published
 * state and pushed to its subscribers.
 */
using CameraCompanion.LiveView.DoorStation;

namespace CameraCompanion.Metadata.CallStateNotification
{
    public class CallStateChangedNotification
    {
        public CallStateChangedNotification(string serialNumber, CallState newCallState)
        {
            SerialNumber = serialNumber;
            NewCallState = newCallState;
        }

        public string SerialNumber { get; }
        public CallState NewCallState { get; }
    }
}
