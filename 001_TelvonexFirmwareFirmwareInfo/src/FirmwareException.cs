using System;

namespace Telvonex.Firmware.FirmwareInfo
{
    /// <summary>
    /// Represents an exception that occurs when a firmware operation fails.
    /// </summary>
    [Serializable]
    public class FirmwareException : Exception
    {
        public FirmwareException(string message, Exception innerException) : base(message, innerException) { }
    }
}
