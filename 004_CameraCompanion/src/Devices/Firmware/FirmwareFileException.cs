/*
 * Exception for firmware file errors; the message and the inner exception are both optional.
 */
namespace CameraCompanion.Devices.Firmware
{
    using System;

    public class FirmwareFileException : Exception
    {
        public FirmwareFileException(string message = null, Exception innerException = null) : base(message, innerException) { }
    }
}
