/*
 * Carries a device's serial number and its new call state to subscribers of the call state
 * mediator's CallStateChanged event.
 */
using System;
using CameraCompanion.LiveView.DoorStation;

namespace CameraCompanion.Media.Metadata
{
    public class CallStateChangedEventArgs : EventArgs
    {
        public CallStateChangedEventArgs(string serialNumber, CallState newCallState)
        {
            SerialNumber = serialNumber;
            NewCallState = newCallState;
        }

        public string SerialNumber { get; }

        public CallState NewCallState { get; }
    }
}
