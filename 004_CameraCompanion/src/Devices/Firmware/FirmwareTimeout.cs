/*
 * Defines one shared constant: a 60-second delay before reconnection.
 */
using System;

namespace CameraCompanion.Devices.Firmware
{
    internal static class FirmwareTimeout
    {
        public static readonly TimeSpan DelayBeforeReconnection = TimeSpan.FromSeconds(60);
    }
}
