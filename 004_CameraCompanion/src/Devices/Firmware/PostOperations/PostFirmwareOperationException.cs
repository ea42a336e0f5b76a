/*
 * Exception whose FormattableString message is rendered with the invariant culture, so embedded
 * values read the same on every locale; a null message stays null.
 */
namespace CameraCompanion.Devices.Firmware.PostOperations
{
    using System;
    using System.Globalization;

    public class PostFirmwareOperationException : Exception
    {
        public PostFirmwareOperationException(FormattableString message = null, Exception innerException = null) : base(message?.ToString(CultureInfo.InvariantCulture), innerException) { }
    }
}
