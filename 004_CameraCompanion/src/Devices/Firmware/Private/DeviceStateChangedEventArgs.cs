/*
 * Event data carrying the state a device has moved to, set once at construction.
 */
using System;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class DeviceStateChangedEventArgs : EventArgs
    {
        public DeviceStateChangedEventArgs(DeviceState newState)
        {
            NewState = newState;
        }

        public DeviceState NewState { get; }
    }
}
