/*
 * Exception whose message and inner exception both default to null and go unchanged to Exception.
 */
using System;

namespace CameraCompanion.Devices.Firmware.Nvr
{
    public class NvrFirmwareUpgradeException : Exception { 
        public NvrFirmwareUpgradeException(string message = null, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
