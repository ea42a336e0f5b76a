/*
 * An exception that passes an optional message and an optional inner exception straight to the
 * base Exception.
 */
using System;

namespace CameraCompanion.Devices.Firmware
{
    public class NvrFirmwareUpgradeException : Exception
    {
        public NvrFirmwareUpgradeException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
